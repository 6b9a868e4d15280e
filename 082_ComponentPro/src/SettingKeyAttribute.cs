/*
 * Attribute that tags a class, struct, field or property with an optional setting key and two
 * settable flags, KeepInstance and Deprecated.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Struct)]
internal class SettingKeyAttribute : Attribute
{
  private string key;
  private bool keepInstance;
  private bool deprecated;

  /// <summary>
  /// Without an argument the key stays null.
  /// </summary>
  public SettingKeyAttribute()
  {
    this.key = null;
  }

  public SettingKeyAttribute(string key)
  {
    this.key = key;
  }

  public string get_Key() => this.key;

  public bool KeepInstance
  {
    get => this.keepInstance;
    set => this.keepInstance = value;
  }

  public bool Deprecated
  {
    get => this.deprecated;
    set => this.deprecated = value;
  }
}
