/*
 * Lets JavaScriptSerializer hand back parsed JSON objects that are read with dynamic: members by
 * name (obj.vid), nested objects the same way, and arrays as object[].
 */
namespace EPiServer.MarketingAutomation.HubSpotService.Contracts.Helpers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Web.Script.Serialization;

    /// <summary>
    /// JsonObject wraps only the dictionary it is given; nested dictionaries and ArrayLists stay
    /// raw until TryGetMember reads them through Wrap, so each level is wrapped when it is first
    /// read.
    /// </summary>
    public class HubSpotJSONConvertor : JavaScriptConverter
    {
        /// <summary>
        /// Only object is claimed, so the serializer calls this converter when the target type is
        /// object.
        /// </summary>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return new[] { typeof(object) }; }
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return new JsonObject(dictionary);
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static object Wrap(object value)
        {
            var dictionary = value as IDictionary<string, object>;
            if (dictionary != null)
            {
                return new JsonObject(dictionary);
            }
            var list = value as ArrayList;
            // An ArrayList becomes an object[] whose items go through Wrap in turn, so arrays of
            // objects nest; any other value (string, number, bool, null) passes through unchanged.
            // Example: [{"a":1}] gives an object[] holding one JsonObject.
            return list != null ? list.Cast<object>().Select(Wrap).ToArray() : value;
        }

        private class JsonObject : DynamicObject
        {
            private readonly IDictionary<string, object> _members;

            public JsonObject(IDictionary<string, object> members)
            {
                _members = members;
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                // A missing name leaves result null and still returns true, so reading an absent
                // member gives null instead of throwing RuntimeBinderException.
                _members.TryGetValue(binder.Name, out result);
                result = Wrap(result);
                return true;
            }
        }
    }
}
