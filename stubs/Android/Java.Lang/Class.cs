// Stand-in for java.lang.Class: the runtime class of a Java peer.
using System;

namespace Java.Lang
{
    public class Class
    {
        readonly Type type;

        internal Class(Type type)
        {
            this.type = type;
        }

        public string SimpleName
        {
            get { return type.Name; }
        }
    }
}
