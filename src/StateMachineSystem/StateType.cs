namespace StateMachineSystem
{
    /// <summary>
    /// The states an animal's state machine can be in; each state and its config name one.
    /// </summary>
    public enum StateType
    {
        Idle,
        Walk,
        Stay,
        Interact_Enter,
        Interact_Idle,
        Interact_Exit
    }
}
