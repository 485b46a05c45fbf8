/*
 * Stand-in for the host's forms: a posted form as XML (an instance element with one child per
 * field), the mapping to a marketing-automation provider kept with the form, and the event
 * arguments the host hands to a provider when the form is posted.
 */
using System;
using System.Xml;

namespace EPiServer.XForms
{
    public class XFormData
    {
        public XmlDocument Data { get; set; }

        /// <summary>
        /// The form's mapping to a provider, such as HubSpot/Contact.
        /// </summary>
        public string MarketingAutomationData { get; set; }
    }
}

namespace EPiServer.XForms.Util
{
    public class XFormDataEventArgs : EventArgs
    {
        public XFormDataEventArgs(XFormData formData)
        {
            FormData = formData;
        }

        public XFormData FormData { get; private set; }
    }
}
