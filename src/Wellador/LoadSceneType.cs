namespace Wellador
{
    // PUSH opens a scene over the open ones; LOAD opens it in place of them.
    public enum LoadSceneType
    {
        PUSH,
        LOAD
    }
}
