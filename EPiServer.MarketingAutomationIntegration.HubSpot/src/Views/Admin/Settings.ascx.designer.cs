namespace EPiServer.MarketingAutomationIntegration.HubSpot.Views.Admin
{
	public partial class Settings
	{
		protected global::System.Web.UI.WebControls.PlaceHolder uxSettings;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl pErrorMessage;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl pStatusMessage;

		protected global::System.Web.UI.WebControls.Label lblApiKey;

		protected global::System.Web.UI.WebControls.TextBox uxApiKey;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator apikeyrequired;

		protected global::System.Web.UI.WebControls.Button uxSave;
	}
}
