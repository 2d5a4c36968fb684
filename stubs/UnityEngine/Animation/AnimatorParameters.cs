// Stand-in for the Unity engine (Animation module): Animator.parameters, the parameters of the
// Animator's controller (none without one).
namespace UnityEngine
{
    public partial class Animator
    {
        public AnimatorControllerParameter[] parameters =>
            Graph == null ? new AnimatorControllerParameter[0] : Graph.parameterList.ToArray();
    }
}
