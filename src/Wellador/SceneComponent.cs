using System.Reflection;
using UnityEngine;

namespace Wellador
{
    /// <summary>
    /// The component of a scene that SceneManager opens; it gets the scene's parameters before its
    /// Start.
    /// </summary>
    public abstract class SceneComponent : MonoBehaviour
    {
        public abstract void ReceiveSceneParameters(SceneParameters sceneParameters);

        // The value of the named member; default(T) when it is missing, null or of another type.
        // A missing one is only warned of when throwErrorIfNotFound: the scene goes on.
        public T GetSceneParameter<T>(string name, SceneParameters sceneParameters, bool throwErrorIfNotFound = false)
        {
            PropertyInfo property = null;
            if (sceneParameters != null && sceneParameters.parameters != null) {
                property = sceneParameters.parameters.GetType().GetProperty(name);
            }

            if (property == null) {
                if (throwErrorIfNotFound) {
                    Debug.LogWarning(GetType().Name + ": Scene parameter " + name + " not found");
                }

                return default(T);
            }

            object value = property.GetValue(sceneParameters.parameters);
            if (value is T) {
                return (T)value;
            }

            return default(T);
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
