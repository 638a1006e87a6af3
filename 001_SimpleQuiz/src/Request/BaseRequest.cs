/*
 * Base of every form request. The constructor fills full_json and the auth fields, each subclass
 * sets action, and the implicit conversion posts all public properties as form fields.
 */
using Newtonsoft.Json;
using SimpleQuiz.Services;
using System.Collections.Generic;
using System.Net.Http;

namespace SimpleQuiz.Request
{
    public abstract class BaseRequest
    {
        public int full_json { get; set; }

        public string auth_uid { get; set; }
        public string auth_un { get; set; }
        public string auth_sc { get; set; }
        public string action { get; set; }

        /// <summary>
        /// Reflects over public properties and uses each name as the key: bools become 1 or 0,
        /// non-string reference values become JSON text, other values use ToString, and null stays
        /// a null value. For example, full_json gives "1".
        /// </summary>
        public static implicit operator FormUrlEncodedContent(BaseRequest me)
        {
            var content = new List<KeyValuePair<string, string>>();
            var type = me.GetType();
            foreach (var prop in type.GetProperties())
            {
                object value = prop.GetValue(me, null);
                if (value != null)
                {
                    if (value is bool)
                    {
                        value = (bool)value ? 1 : 0;
                    }
                    else if (!prop.PropertyType.IsValueType && !(value is string))
                    {
                        value = JsonConvert.SerializeObject(value);
                    }
                }
                content.Add(new KeyValuePair<string, string>(prop.Name, value != null ? value.ToString() : null));
            }
            return new FormUrlEncodedContent(content);
        }

        public BaseRequest()
        {
            full_json = 1;
            // The auth fields stay null when AppManager has no instance or no logged-in allievo.
            if (AppManager.Instance?.allievo!= null)
            {
                auth_uid = AppManager.Instance.allievo.id.ToString();
                auth_un = AppManager.Instance.allievo.nick;
                auth_sc = AppManager.Instance.allievo.cod_scuola;
            }
        }
    }
}
