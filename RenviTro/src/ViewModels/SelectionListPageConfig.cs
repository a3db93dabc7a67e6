using System;
using System.Collections.Generic;

namespace RenviTro.Dtos
{
	/// <summary>
	/// What SelectionListPage shows and does, handed to it as the navigation parameter
	/// SelectionListPageConfigKey: the title and items, single or multiple choice, filtering, an
	/// "Any" item, items to leave out, a maximum of selected items (0: no limit), and what to call
	/// with the selected items when the page closes or is cancelled.
	/// </summary>
	public class SelectionListPageConfig
	{
		public string PageTitle { get; set; }

		public List<SelectionItem> ListItems { get; set; } = new List<SelectionItem>();

		public bool EnableMultiSelect { get; set; }

		public bool EnableFiltering { get; set; }

		public bool IncludeAnyOption { get; set; }

		public List<string> ExcludedItemIds { get; set; }

		public int MaxSelectedItems { get; set; }

		public bool ReturnSelectedItemsOnBackButtonPressed { get; set; }

		public bool ShowSeparatorsBetweenListItems { get; set; } = true;

		public string CancelButtonText { get; set; } = "Cancel";

		public string DoneButtonText { get; set; } = "Done";

		public Action<List<SelectionItem>> HandleModalClosing { get; set; }

		public Action HandleModalCancelled { get; set; }
	}

	/// <summary>
	/// A selection row for a professional class, with what a document of that class requires.
	/// </summary>
	public class SelectionClassItem : SelectionItem
	{
		public string Code { get; set; }
		public int TranslationCodeId { get; set; }
		public int CategoryId { get; set; }
		public int CategoryTypeId { get; set; }
		public string CategoryName { get; set; }
		public bool RequiresLicense { get; set; }
		public bool RequiresCertification { get; set; }
		public bool RequiresCompletionDate { get; set; }
		public bool RequiresExpirationDate { get; set; }
	}
}
