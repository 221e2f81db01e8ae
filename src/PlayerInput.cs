using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, as Unity generates them from the project's input actions asset: one
/// action map, PlayerMovement. Move passes every change through, so letting go of the keys stops
/// the player.
/// </summary>
public class PlayerInput
{
    public readonly PlayerMovementActions PlayerMovement = new PlayerMovementActions();

    public void Enable()
    {
        PlayerMovement.map.Enable();
    }

    public void Disable()
    {
        PlayerMovement.map.Disable();
    }

    public class PlayerMovementActions
    {
        internal readonly InputActionMap map = new InputActionMap("PlayerMovement");
        public readonly InputAction Move;
        public readonly InputAction Jump;
        public readonly InputAction Shoot;
        public readonly InputAction Sprint;
        public readonly InputAction Crouch;
        public readonly InputAction Quit;

        public PlayerMovementActions()
        {
            Move = map.AddAction("Move", InputActionType.PassThrough);
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            Jump = map.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
            Shoot = map.AddAction("Shoot", InputActionType.Button, "<Mouse>/leftButton");
            Sprint = map.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
            Crouch = map.AddAction("Crouch", InputActionType.Button, "<Keyboard>/leftCtrl");
            Quit = map.AddAction("Quit", InputActionType.Button, "<Keyboard>/escape");
        }
    }
}
