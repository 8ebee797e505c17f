/*
 * Makes sure an Engine exists: when Awake finds none in the scene, it instantiates the prefab
 * loaded from Resources at m_enginePath and names the copy "Engine", then destroys the
 * initializer's own GameObject.
 */
using UnityEngine;

namespace Brirezo.Core
{
    public sealed class EngineInitializer : MonoBehaviour
    {
        [SerializeField] string m_enginePath;

        private void Awake()
        {
            SetupEngine();
            Destroy(gameObject);
        }

        private void SetupEngine()
        {
            var engine = FindObjectOfType<Engine>();

            if (null == engine)
            {
                var instance = Instantiate<GameObject>(Resources.Load<GameObject>(m_enginePath));
                instance.name = typeof(Engine).Name;
            }
        }
    }
}
