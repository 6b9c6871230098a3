using System;
using System.Runtime.Serialization;

namespace nsSongData
{
    /// <summary>
    /// Lets a BinaryFormatter build only the types that a song database or symbols file holds;
    /// any other type in the file stops the load.
    /// </summary>
    internal class SongFileBinder : SerializationBinder
    {
        private readonly Type[] allowedTypes;

        internal SongFileBinder(params Type[] allowedTypes)
        {
            this.allowedTypes = allowedTypes;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (Array.IndexOf(allowedTypes, type) < 0)
                throw new SerializationException("Unexpected type in file: " + typeName);
            return type;
        }
    }
}
