using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies criterion type.
  /// </summary>
  public enum ImapCriterionType {
    /// <summary>
    /// The search criterion is referred to an 'And' criterion. This type allows you to join many criteria.
    /// </summary>
    And,
    /// <summary>
    /// The search criterion is referred to an 'Or' criterion. This type allows you to join many criteria.
    /// </summary>
    Or,
    /// <summary>
    /// The search criterion is referred to a 'Not' criterion. This type allows you to join many criteria.
    /// </summary>
    Not,
    /// <summary>
    /// The search criterion is referred to a 'Leaf' criterion.
    /// </summary>
    Leaf
  }

}
