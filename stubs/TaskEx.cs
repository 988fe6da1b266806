// Stand-in for System.Threading.Tasks.TaskEx of Microsoft.Bcl.Async, which no registry here
// serves: hands on to Task.Run.
namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Run(Action action)
        {
            return Task.Run(action);
        }

        public static Task<T> Run<T>(Func<T> function)
        {
            return Task.Run(function);
        }
    }
}
