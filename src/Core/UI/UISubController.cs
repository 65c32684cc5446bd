using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.UI
{
    using Controllers;

    public abstract class UISubController<T> : MonoBehaviour where T : UIController {

        private Dictionary<string, GameObject> m_Childs = new Dictionary<string, GameObject>();

        private T m_Controller;

        /// <summary>
        /// Controller es de Resovler On Demand, si no se ha seteado se obtiene automaticamente
        /// </summary>
        protected T Controller => m_Controller ??= GetComponentInParent<T>();

        /// <summary>
        /// Coroutine regresa el Coroutine controller del controller main
        /// </summary>
        protected CoroutineController Coroutine => (Controller as UIController<T>).Coroutine;
        
        public void SetParentController(T controller, out Action initFunc, out Action parentDisableFunc) {
            initFunc = this is IUIInitializer ? (this as IUIInitializer).Initialize : null;
            parentDisableFunc = this is IUIDisabler ? (this as IUIDisabler).OnParentDisabled : null;
            // Called once per registration; names are added with TryAdd, so repeated calls never
            // overwrite entries.
            SearchChilds(gameObject);
            m_Controller = controller;
        }

        /// <summary>
        /// Nos sirve para guardar todos los objetos hijos en nuestro diccionario interno, 
        /// excepto los que son HierarchyFolder
        /// </summary>
        private void SearchChilds(GameObject obj) {
            for (int i = 0; i < obj.transform.childCount; i++) {
                GameObject currentChild = obj.transform.GetChild(i).gameObject;
                // HierarchyFolder objects are skipped, but their children are still searched.
                if (!currentChild.TryGetComponent<Sisus.HierarchyFolders.HierarchyFolder>(out var folder)) {
                    // Where two descendants share a name, the first one found in depth-first order
                    // keeps it.
                    m_Childs.TryAdd(currentChild.name, currentChild);
                }
                // Recursion covers all descendants, inactive ones included.
                SearchChilds(currentChild);
            }
        }

        /// <summary>
        /// Buscar un un componente del objeto con el nombre 'name'
        /// </summary>
        public TComponent Q<TComponent>(string name) where TComponent : Component {
            if (!m_Childs.TryGetValue(name, out var obj)) {
                Debug.LogWarning($"Could not find the child '{name}' in {gameObject.name}");
                return default;
            }
            if (!obj.TryGetComponent<TComponent>(out var result)) {
                Debug.LogWarning($"The object '{name}' does not have the component '{typeof(TComponent)}'");
                return default;
            }
            return result;
        }

        /// <summary>
        /// Regresar un componente del objeto
        /// </summary>
        public TComponent Q<TComponent>() where TComponent : UnityEngine.MonoBehaviour => Q<TComponent>(gameObject);
        /// <summary>
        /// Depth-first over descendants only; a component on root itself is never returned.
        /// </summary>
        public TComponent Q<TComponent>(GameObject root) where TComponent : UnityEngine.MonoBehaviour {
            for (int i = 0; i < root.transform.childCount; i++) {
                GameObject currentChild = root.transform.GetChild(i).gameObject;
                if (currentChild.TryGetComponent<TComponent>(out var result)) {
                    return result;
                }
                result = Q<TComponent>(currentChild);
                if (result != null) {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Busca un objeto por su nombre en el diccionario
        /// </summary>
        public GameObject Q(string name) {
            if (!m_Childs.TryGetValue(name, out var obj)) {
                Debug.LogWarning($"Could not find the child '{name}' in {gameObject.name}");
                return null;
            }
            return obj;
        }

        /// <summary>
        /// Regresa el componente de los objetos con el respectivo nombre en el arreglo den 'names'
        /// </summary>
        /// <exception cref="Exception"></exception>
        public TComponent[] Q<TComponent>(params string[] names) where TComponent : UnityEngine.MonoBehaviour {
            // An empty or null list is an error; unknown names only give null slots and warnings.
            if (names == null || names.Length == 0) throw new Exception("You've tryed to Q<> with an empty string queue");
            TComponent[] result = new TComponent[names.Length];
            for (int i = 0; i < result.Length; i++) {
                result[i] = Q<TComponent>(names[i]);
            }
            return result;
        }

        /// <summary>
        /// Activar o desactivar la UI del sub controller indicado
        /// </summary>
        public void EnableUI<TSubController>(bool enable) where TSubController : UISubController<T>, IUIPanelEnabler => 
            (Controller as UIController<T>).EnableUI<TSubController>(enable);
        
        /// <summary>
        /// Mostrar la UI del sub controller indicado
        /// </summary>
        public void EnableUI<TSubController>() where TSubController : UISubController<T>, IUIPanelEnabler =>
            (Controller as UIController<T>).EnableUI<TSubController>(true);

        /// <summary>
        /// Ocultar la UI del sub controller indicado
        /// </summary>
        public void DisableUI<TSubController>() where TSubController : UISubController<T>, IUIPanelEnabler =>
            (Controller as UIController<T>).EnableUI<TSubController>(false);
    }
}
