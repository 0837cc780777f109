/*
 * Wraps a Google Play services task so it can be awaited from .NET. The extension creates a
 * TaskCompletionSource and attaches a listener, and the listener settles it exactly once from the
 * native task's outcome. Cancellation is checked first, then success, and any other outcome
 * becomes the task's exception.
 */
namespace DalbeTro.Android.Services
{
    using global::Android.Gms.Tasks;
    using System.Threading.Tasks;
    using Object = Java.Lang.Object;
    using Task = global::Android.Gms.Tasks.Task;

    public static class AndroidHelperExtension
    {
        public static Task<Object> ToAwaitableTask(this Task task)
        {
            // Completion comes only through the listener, so if the native task never completes,
            // the returned task never completes either.
            var mre = new TaskCompletionSource<Object>();
            var onCompleteListener = new TaskCompleteListener(mre);
            task.AddOnCompleteListener(onCompleteListener);
            return mre.Task;
        }
    }

    public class TaskCompleteListener : Object, IOnCompleteListener
    {
        private readonly TaskCompletionSource<Object> _taskCompletionSource;
        public TaskCompleteListener(TaskCompletionSource<Object> tcs)
        {
             this._taskCompletionSource = tcs;
        }

        public void OnComplete(Task task)
        {
            // Checked before IsSuccessful so a canceled task ends as canceled rather than falling
            // into the exception branch.
            if (task.IsCanceled)
            {
                this._taskCompletionSource.SetCanceled();
            }
            else if (task.IsSuccessful)
            {
                this._taskCompletionSource.SetResult(task.Result);
            }
            else
            {
                this._taskCompletionSource.SetException(task.Exception);
            }
        }
    }
}
