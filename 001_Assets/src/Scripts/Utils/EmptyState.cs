namespace Our {
	// A state that does nothing: the combat state machines rest in it between their real states.
	public class EmptyState : StateMachine {
		public static readonly EmptyState Instance = new EmptyState();
	}
}
