/*
 * SOAP client proxy for the feed service. Each public method sends one wrapped, literal document
 * call whose action is the tempuri namespace plus IFeedService and the method name. Its arguments
 * go in the order of the object array, and the first result is cast to the declared return type.
 * Auth takes a LoginRequest and returns a string. NOTAMUpdate, MySubscriptions and GetFeeds each
 * take an authCode string.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace PRITEDEX.Freedom.DataAccess.Feed
{
    /// <summary>
    /// SOAP client of the feed service: log-in, NOTAM updates, subscriptions, feeds and password
    /// reminders. Its address comes from the application settings.
    /// </summary>
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "BasicHttpBinding_IFeedService", Namespace = "http://tempuri.org/")]
    public class FeedService : SoapHttpClientProtocol
    {
        public FeedService()
        {
            // The endpoint is read from the application settings at construction, so a changed
            // setting only reaches instances created afterwards; Url can still be set per
            // instance.
            Url = Properties.Settings.Default.PRITEDEX_Freedom_DataAccess_Feed_FeedService;
        }

        [SoapDocumentMethod("http://tempuri.org/IFeedService/Auth", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public string Auth([XmlElement(IsNullable = true)] LoginRequest request)
        {
            // Invoke serialises the request under the name given here, which must match the
            // operation in the binding; results[0] is the returned string and may be null, as the
            // return attribute allows.
            object[] results = Invoke("Auth", new object[] { request });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/IFeedService/NOTAMUpdate", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public string NOTAMUpdate([XmlElement(IsNullable = true)] string authCode, int lastRecord, bool compressed)
        {
            // lastRecord and compressed are passed as plain values; the reply comes back as one
            // nullable string, like Auth's.
            object[] results = Invoke("NOTAMUpdate", new object[] { authCode, lastRecord, compressed });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/IFeedService/MySubscriptions", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public SubscriptionList MySubscriptions([XmlElement(IsNullable = true)] string authCode)
        {
            // The cast assumes the response element deserialises as SubscriptionList; any other
            // type would throw InvalidCastException here.
            object[] results = Invoke("MySubscriptions", new object[] { authCode });
            return (SubscriptionList)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/IFeedService/GetFeeds", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public FeedListType GetFeeds([XmlElement(IsNullable = true)] string authCode)
        {
            object[] results = Invoke("GetFeeds", new object[] { authCode });
            return (FeedListType)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/IFeedService/SendPasswordReminder", RequestNamespace = "http://tempuri.org/",
            ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal,
            ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SendPasswordReminder([XmlElement(IsNullable = true)] string email, [XmlElement(IsNullable = true)] string firstName,
                                         [XmlElement(IsNullable = true)] string lastName)
        {
            // The results array is ignored; a SOAP fault from the service still surfaces as an
            // exception from Invoke.
            Invoke("SendPasswordReminder", new object[] { email, firstName, lastName });
        }
    }
}
