using System.Collections.Generic;

namespace BrataRen.Framework.Context
{
    /// <summary>
    /// Named contexts of keyed values that the game and its services share.
    /// </summary>
    public class Context
    {
        private static Context instance;

        private readonly Dictionary<string, Dictionary<string, object>> contexts = new Dictionary<string, Dictionary<string, object>>();

        public static Context GetInstance()
        {
            return instance ?? (instance = new Context());
        }

        public object GetData(string context, string key)
        {
            Dictionary<string, object> data;
            object value;
            return contexts.TryGetValue(context, out data) && data.TryGetValue(key, out value) ? value : null;
        }

        internal Dictionary<string, object> Open(string context)
        {
            if (!contexts.ContainsKey(context))
            {
                contexts[context] = new Dictionary<string, object>();
            }
            return contexts[context];
        }
    }

    /// <summary>
    /// Fills a context; several builders may open the same name and add to it.
    /// </summary>
    public class ContextBuilder
    {
        private Dictionary<string, object> data;

        public static ContextBuilder Create()
        {
            return new ContextBuilder();
        }

        public ContextBuilder BeginContext(string name)
        {
            data = Context.GetInstance().Open(name);
            return this;
        }

        /// <summary>
        /// With overwrite false a value already in the context is kept.
        /// </summary>
        public ContextBuilder PutData(string key, object value, bool overwrite = true)
        {
            if (overwrite || !data.ContainsKey(key))
            {
                data[key] = value;
            }
            return this;
        }

        public void EndContext()
        {
            data = null;
        }
    }
}
