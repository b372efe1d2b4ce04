namespace Engine
{
    public class StateMachineState
    {
        public StateMachineState()
        {
        }

        /// <summary>
        /// Called when the machine enters the state; -1 for the first state.
        /// </summary>
        public virtual void OnEnter(int previousState)
        {
        }

        /// <summary>
        /// The state's work over the time step. Returns the part of the step left over once the
        /// state has run past its end (positive), which the machine gives to the next state when
        /// it moves on.
        /// </summary>
        public virtual float Update(float timeStep)
        {
            return 0f;
        }
    }
}
