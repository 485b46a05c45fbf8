using EPiServer.MarketingAutomationIntegration.Core;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.DataClasses;
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Views.Admin
{
	public partial class Settings : UserControlBase
	{
		/// <summary>
		/// Gets a reference to the current provider instance, which
		/// is scoped to the context of the current user.
		/// </summary>
		private HubSpotProvider CurrentProvider
		{
			get
			{
				return WorkingContext.Current.ActiveProvider as HubSpotProvider;
			}
		}

		/// <summary>
		/// The class which defines the HubSpot provider's settings experience.
		/// </summary>
		public HubSpotSettings HubSpotSettings { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			// Populate settings
			this.HubSpotSettings = this.CurrentProvider.Settings as HubSpotSettings;

			if (!this.IsPostBack && (HubSpotSettings != null) && (!String.IsNullOrEmpty(HubSpotSettings.ApiKey)))
			{
				this.uxApiKey.Text = this.HubSpotSettings.ApiKey;
			}

			this.lblApiKey.Text = this.Translate("/EPiServer/hubspot/admin/apikeylabel");
			this.uxSave.Text = this.Translate("/EPiServer/hubspot/admin/savebtntext");
			this.uxSettings.Visible = true;
		}

		/// <summary>
		/// Saves the settings for the current provider (scoped to the plug-in, not user)
		/// </summary>
		protected void uxSave_OnClick(object sender, EventArgs e)
		{
			this.pErrorMessage.Visible = false;
			this.pStatusMessage.Visible = false;

			if (this.Page.IsValid)
			{
				try
				{
					var newSettings = false;
					var saveSettings = false;

					if (HubSpotSettings == null)
					{
						this.HubSpotSettings = new HubSpotSettings { ApiKey = string.Empty };
						newSettings = true;
					}

					if (newSettings || string.IsNullOrEmpty(this.HubSpotSettings.ApiKey) || this.HubSpotSettings.ApiKey.ToLower() != this.uxApiKey.Text.ToLower())
					{
						// Settings are new, and hubspot data is invalid or old
						this.HubSpotSettings.ApiKey = this.uxApiKey.Text;
						this.HubSpotSettings.LastUpdated = DateTime.Now;

						saveSettings = true;
					}

					// Save the settings once, in case the user or the plug-in data has changed
					if (saveSettings)
					{
						this.CurrentProvider.SaveSettings(HubSpotSettings);
					}

					this.uxSettings.Visible = true;
					this.pStatusMessage.Visible = true;
					this.pErrorMessage.Visible = false;
				}
				// If error occurred, return error
				catch (Exception ex)
				{
					this.pErrorMessage.Visible = true;
					this.pErrorMessage.InnerText = ex.Message;
				}
			}
		}
	}
}
