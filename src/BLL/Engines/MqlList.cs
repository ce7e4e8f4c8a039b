using System.Collections.Generic;
using System.Linq;

namespace BLL.Engines
{
    /// <summary>
    /// "new" hides List.Add rather than overriding it, so the blank check applies only to calls
    /// made through MqlList. AddRange and Insert skip it.
    /// </summary>
    public class MqlList<T> : List<T> 
    {
        // This new Add function prevents the List from bing added to if it is a string and a white space
        public new void Add(T t)
        {
            if (t is string)
            {
                string s = t as string;
                if (string.IsNullOrWhiteSpace(s)) return;
            }
            //we're good, add away
            base.Add(t);
        }
    }
}
