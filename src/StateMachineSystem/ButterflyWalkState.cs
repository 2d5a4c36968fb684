namespace StateMachineSystem
{
    /// <summary>
    /// Butterfly (and bee) walk state - the bird's S-curve flight between stay points, as a type of
    /// its own so the insects' scripts forward their trigger exits and clicks to it.
    /// </summary>
    public class ButterflyWalkState : BirdWalkState
    {
    }
}
