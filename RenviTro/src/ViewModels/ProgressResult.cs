namespace RenviTro.Helpers
{
	/// <summary>
	/// The outcome of a task run under a progress dialog (BaseViewModel.RunTaskWithProgressDialog):
	/// whether it succeeded, and a title and message to show the user, if any.
	/// </summary>
	public class ProgressResult
	{
		public ProgressResult()
		{
		}

		public ProgressResult(bool success, string title = null, string message = null)
		{
			Success = success;
			Title = title;
			Message = message;
		}

		public bool Success { get; }

		public string Title { get; }

		public string Message { get; }

		public bool HasMessage => !string.IsNullOrWhiteSpace(Message);
	}
}
