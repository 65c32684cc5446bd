/*
 * Lets a MonoBehaviour implementer show or hide its own GameObject.
 */
namespace Core.UI
{
    public interface IUIPanelEnabler
    {
        public void EnableUI(bool enable) {
            (this as UnityEngine.MonoBehaviour).gameObject.SetActive(enable);
        }
    }
}
