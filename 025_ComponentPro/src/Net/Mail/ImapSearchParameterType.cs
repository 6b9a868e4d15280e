namespace ComponentPro.Net.Mail {
    /// <summary>
    /// Search parameter value type.
    /// </summary>
    /// <remarks>
    /// A value of this type can be assigned to ImapSearchParameter.ParameterType property to set parameter type.
    /// </remarks>
    public enum ImapSearchParameterType {
        /// <summary>
        /// Search parameter is a logical AND of its components.
        /// </summary>
        And,
        /// <summary>
        /// Search parameter is a logical OR of its components.
        /// </summary>
        Or,
        /// <summary>
        /// Search parameter is a logical inverse of its component.
        /// </summary>
        Not,
        /// <summary>
        /// Search parameter is a leaf parameter.
        /// </summary>
        /// <remarks>
        /// A leaf parameter is a parameter with no other parameters assigned to it.
        /// </remarks>
        Leaf,
    }
}
