// Stand-in for Unidux's SingletonMonoBehaviour<T>: Instance finds the component in the scene, or makes a GameObject
// with it; a second copy destroys itself on Awake.
using UnityEngine;

namespace Unidux
{
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));
                    if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            CheckInstance();
        }

        protected bool CheckInstance()
        {
            if (instance == null) instance = this as T;
            if (instance == this) return true;
            Destroy(this);
            return false;
        }
    }
}
