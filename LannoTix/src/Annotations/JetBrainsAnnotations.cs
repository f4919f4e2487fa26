using System;

namespace LannoTix.Annotations
{
  /// <summary>
  /// Bit flags: UpdatedContent (6) includes the ModifyExistingContent bit (2).
  /// </summary>
  [Flags]
  public enum CollectionAccessType
  {
    /// <summary>Method does not use or modify content of the collection.</summary>
    None = 0,
    /// <summary>Method only reads content of the collection but does not modify it.</summary>
    Read = 1,
    /// <summary>Method can change content of the collection but does not add new elements.</summary>
    ModifyExistingContent = 2,
    /// <summary>Method can add new elements to the collection.</summary>
    UpdatedContent = 6
  }

  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Refers to Itself, so Default has the value 1.
    /// </summary>
    Default = Itself,
    Itself = 1,

    /// <summary>Members of entity marked with attribute are considered used.</summary>
    Members = 2,
    /// <summary>
    /// Value 3, both bits combined.
    /// </summary>
    WithMembers = Itself | Members
  }

  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Value 7, the first three kinds combined; the no-fixed-signature kind (8) is not included.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>Only entity marked with attribute considered used.</summary>
    Access = 1,
    /// <summary>Indicates implicit assignment to a member.</summary>
    Assign = 2,
    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters will not be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>Indicates implicit instantiation of a type.</summary>
    InstantiatedNoFixedConstructorSignature = 8,
  }

  public enum AssertionConditionType
  {
    /// <summary>
    /// Values are fixed explicitly; reordering members would keep these numbers.
    /// </summary>
    IS_TRUE = 0,
    IS_FALSE = 1,
    IS_NULL = 2,
    IS_NOT_NULL = 3,
  }
}
