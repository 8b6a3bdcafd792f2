namespace SyvaNix.SomethingIO.Managers
{
    /// <summary>Hands out ids that are unique for the app's lifetime.</summary>
    public static class IdManager
    {
        private static int _lastId;

        public static int CreateId()
        {
            return ++_lastId;
        }
    }
}
