namespace Core
{
    /// <summary>
    /// This custom script is used to inherit from it, to make use of package functions or variables as scriptable object
    /// </summary>
    public abstract class ScriptableObject : UnityEngine.ScriptableObject
    {

    }
}
