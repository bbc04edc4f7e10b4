namespace Wellador
{
    /// <summary>
    /// What a scene is opened with: an object, usually of an anonymous type, whose members the
    /// scene reads by name (SceneComponent.GetSceneParameter).
    /// </summary>
    public class SceneParameters
    {
        public object parameters;

        public SceneParameters(object parameters)
        {
            this.parameters = parameters;
        }
    }
}
