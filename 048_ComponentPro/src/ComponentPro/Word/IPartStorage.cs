using System;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents OPC parts.
    /// </summary>
    internal interface IPartStorage : IDisposable
    {
        /// <summary>
        /// Gets an existent part.
        /// </summary>
        /// <param name="name">The name of the part.</param>
        /// <returns>The part.</returns>
        CompoundFileStream c_NZQ(string name);

        /// <summary>
        /// Gets or creates an part.
        /// </summary>
        /// <param name="name">The name of the part.</param>
        /// <returns>The part.</returns>
        CompoundFileStream c_ZUV(string name);

        /// <summary>
        /// Removes a part.
        /// </summary>
        /// <param name="name">The name of the part.</param>
        void c_AVV(string name);

        /// <summary>
        /// Checks whether a part exists or not.
        /// </summary>
        /// <param name="name">The name of the part.</param>
        /// <returns>True if the part exists, otherwise false.</returns>
        bool c_BVV(string name);

        /// <summary>
        /// Gets an existent sub container.
        /// </summary>
        /// <param name="name">The name of the sub container.</param>
        /// <returns>The sub container.</returns>
        IPartStorage c_CVV(string name);

        /// <summary>
        /// Gets or creates a sub container.
        /// </summary>
        /// <param name="name">The name of the sub container.</param>
        /// <returns>The sub container.</returns>
        IPartStorage c_EVV(string name);

        /// <summary>
        /// Removes a sub container.
        /// </summary>
        /// <param name="name">The name of the sub container.</param>
        void c_FVV(string name);

        /// <summary>
        /// Checks whether a sub container exists or not.
        /// </summary>
        /// <param name="name">The name of the sub container.</param>
        /// <returns>True if the sub container exists, otherwise false.</returns>
        bool c_GVV(string name);

        /// <summary>
        /// Flushs all contents in memory to underlying streams.
        /// </summary>
        void Flush();

        /// <summary>
        /// Gets names of all sub container.
        /// </summary>
        string[] c_MVV
        {
            // This returns the names of the sub containers only. Part names come from c_LVV.
            get;
        }

        /// <summary>
        /// Gets the names of all parts.
        /// </summary>
        string[] c_LVV
        {
            // This returns the names of the parts only. Sub container names come from c_MVV.
            get;
        }

        /// <summary>
        /// Gets the path of the container.
        /// </summary>
        string c_OZ
        {
            // This is the path of this container.
            get;
        }

        /// <summary>
        /// Copys all parts and sub containers to another container.
        /// </summary>
        /// <param name="container">The target sub container.</param>
        void c_HVV(IPartStorage container);

        /// <summary>
        /// Copys all parts and sub containers to another container in the specified part.
        /// </summary>
        /// <param name="part">The part.</param>
        void c_HVV(CompoundFileStream part);
    }
}
