namespace Core
{
    /// <summary>
    /// This custom script is used to inherit from it, to make use of package functions or variables
    /// </summary>
    public abstract class MonoBehaviour : UnityEngine.MonoBehaviour
    {

    }
}
