/*
 * Wraps an export activity view model so that it can be passed along as a message.
 */
using FenraVel.ViewModels.Base.Interfaces;

namespace FenraVel.ViewModels.Messages
{
	public class ExportActivityDataMessage
	{
		public ExportActivityDataMessage (IExportActivityViewModel viewModel)
		{
			ViewModel = viewModel;
		}

		public IExportActivityViewModel ViewModel { get; set; }
	}
}
