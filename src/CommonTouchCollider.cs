/// <summary>
/// Abstract component base whose subclasses take a CommonTouchEvent and return a bool.
/// </summary>
public abstract class CommonTouchCollider : UnityEngine.MonoBehaviour
{
    abstract public bool OnCollisionCheckCommonTouch( CommonTouchEvent commonTouchEvent );
}
