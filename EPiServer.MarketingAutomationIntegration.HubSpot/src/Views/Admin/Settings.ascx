<%@ Control Language="C#" AutoEventWireup="true" Inherits="EPiServer.MarketingAutomationIntegration.HubSpot.Views.Admin.Settings" %>
<asp:PlaceHolder ID="uxSettings" runat="server" Visible="false">
    <p id="pErrorMessage" runat="server" visible="false" style="color: red"></p>
    <p id="pStatusMessage" runat="server" visible="false">The settings have been saved.</p>
    <asp:Label ID="lblApiKey" runat="server" AssociatedControlID="uxApiKey" />
    <asp:TextBox ID="uxApiKey" runat="server" />
    <asp:RequiredFieldValidator ID="apikeyrequired" runat="server" ControlToValidate="uxApiKey" ErrorMessage="The API key is required." />
    <asp:Button ID="uxSave" runat="server" OnClick="uxSave_OnClick" />
</asp:PlaceHolder>
