/*
 * Small shared enums for play direction, comparison, arithmetic operation, collision and trigger
 * phases, mouse input and buttons. In each one the first member is value 0 and the default.
 */
namespace ParadoxNotion
{
    public enum PlayDirections { Forward, Backward, Toggle }
    public enum CompareMethod { EqualTo, GreaterThan, LessThan }
    public enum OperationMethod { Set, Add, Subtract, Multiply, Divide }
    public enum CollisionTypes { CollisionEnter, CollisionExit, CollisionStay }
    public enum TriggerTypes { TriggerEnter, TriggerExit, TriggerStay }
    public enum MouseInteractionTypes { MouseEnter, MouseExit, MouseOver }
    public enum MouseClickEvent { MouseDown, MouseUp }
    public enum CompactStatus { Failure, Success }
    public enum PressTypes { Down, Up, Pressed }
    public enum ButtonKeys { Left, Right, Middle }
}
