namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// Wraps the argument of a cloud script call, sent as JSON: { "Args": ... }.
    /// </summary>
    public class CloudScriptArgs<T>
    {
        public T Args;

        public CloudScriptArgs(T args)
        {
            Args = args;
        }
    }
}
