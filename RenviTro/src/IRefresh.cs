/*
 * Declares a tab-change callback taking a sender name and tab index, plus a refresh contract.
 */
namespace RenviTro
{
	public delegate void TabChangedHandler(string sendername, int tabindex);

	public interface IRefresh
	{
		bool IsRefreshThreadRunning { get; }
		void RefreshCalled();

		void ShowRefreshSpinnerIfBusy();
	}
}
