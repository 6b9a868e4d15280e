namespace ComponentPro.Security 
{
    /// <summary>
    /// Represent a method that will handle the CertificateRequired event.
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e">The information of the event.</param>
    public delegate void CertificateRequiredEventHandler(object sender, CertificateRequiredEventArgs e);
}
