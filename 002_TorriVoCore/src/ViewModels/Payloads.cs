/*
 * Plain data objects that a view model fills to ask for an alert or dialog: title, description,
 * button labels and the callbacks to run for the chosen button.
 */
using System;

namespace TorriVo.Core.ViewModels
{
	public class OkAlertPayload
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string OkBtnTitle { get; set; }
		public Action Callback { get; set; }
	}	
	
	public class TwoOptionsDialogPayload
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string FirstBtnTitle { get; set; }
		public string SecondBtnTitle { get; set; }
		/// <summary>
		/// FirstCallback belongs to FirstBtnTitle and SecondCallback to SecondBtnTitle.
		/// </summary>
		public Action FirstCallback { get; set; }
		public Action SecondCallback { get; set; }
	}

	/// <summary>
	/// Data for a yes/no question; Callback gets true for yes.
	/// </summary>
	public class YesNoDialogPayload
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string YesBtnTitle { get; set; }
		public string NoBtnTitle { get; set; }
		public Action<bool> Callback { get; set; }
	}
}
