using Syteto.SQLTester.Utility;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syteto.SQLTester.UI.MainWindowParts
{
	/// <summary>
	/// Bottom bar of the main window.
	/// </summary>
	public partial class BottomBar : UserControl 
	{
		public BottomBar()
		{
			// set the view controller
			this.DataContext = new BottomBar_();
			
			// load form components
			InitializeComponent();
		}
		
		public BottomBar_ DC { get { return (this.DataContext as BottomBar_); } }

		/// <summary>
		/// Download update from the web-site hyper-link!
		/// </summary>
		private void DownloadLink_Click(Object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
		}
		
		private void UnlicensedCopyNotification_Click(Object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if(BuyLicenseOfferWindow.Instance != null)
			{ BuyLicenseOfferWindow.Instance.ShowDialog(); }
			else
			{
				(new BuyLicenseOfferWindow() { ShowActivated = true }).ShowDialog();
			}
		}
	}
}
