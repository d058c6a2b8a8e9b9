/*
 * Declares marker attributes and two enums that carry metadata only. Each attribute class holds at
 * most a constructor argument, exposed through a read-only getter, and has no logic of its own.
 * Their AttributeUsage settings fix where each may be placed, whether it may repeat, and whether
 * subclasses and overrides inherit it. UsedImplicitly is applied to several classes elsewhere in
 * this document, and BaseTypeRequired is applied to its own declaration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CymeNia.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
  public sealed class StringFormatMethodAttribute : Attribute
  {
    /// <summary>
    /// Set once by the constructor and kept as given; nothing checks that a parameter with this
    /// name exists.
    /// </summary>
    private readonly string _myFormatParameterName;

    public StringFormatMethodAttribute(string formatParameterName)
    {
      _myFormatParameterName = formatParameterName;
    }

    public string FormatParameterName
    {
      // DebuggerStepThrough makes the debugger step over this getter instead of into it; the other
      // stored-value getters here carry the same marker.
      [DebuggerStepThrough]
      get { return _myFormatParameterName; }
    }
  }

  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
  public sealed class InvokerParameterNameAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
  public sealed class AssertionMethodAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
  public sealed class AssertionConditionAttribute : Attribute
  {
    private readonly AssertionConditionType myConditionType;

    /// <summary>
    /// The condition is stored as given, and values outside the four declared members are not
    /// rejected.
    /// </summary>
    public AssertionConditionAttribute(AssertionConditionType conditionType)
    {
      myConditionType = conditionType;
    }
    
    public AssertionConditionType ConditionType
    {
      [DebuggerStepThrough]
      get { return myConditionType; }
    }
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
  public sealed class TerminatesProgramAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | 
                  AttributeTargets.Field | AttributeTargets.Parameter | 
                  AttributeTargets.Delegate,
                  AllowMultiple = false, Inherited = true)]
  public sealed class CanBeNullAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | 
    AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, 
    AllowMultiple = false, Inherited = true)]
  public sealed class NotNullAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | 
    AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate,
    AllowMultiple = false, Inherited = true)]
  public sealed class NotNullExpectedAttribute : Attribute
  {
  }

  /// <summary>
  /// Unlike most attributes here, Inherited is false, so an override does not pick up the mark from
  /// its base method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
  public sealed class InlineAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
  public sealed class ReviewThisCodeAttribute : Attribute
  {
    /// <summary>
    /// A public readonly field rather than a property; it stays null when the parameterless
    /// constructor is used.
    /// </summary>
    public readonly string Comment;

    public ReviewThisCodeAttribute (string comment)
    {
      Comment = comment;
    }

    public ReviewThisCodeAttribute ()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
  public sealed class CannotApplyEqualityOperatorAttribute : Attribute
  {
  }

  /// <summary>
  /// The only attribute here with AllowMultiple set to true, so one class may carry several of
  /// these, each with its own type list.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  [BaseTypeRequired(typeof(Attribute))]
  public sealed class BaseTypeRequiredAttribute : Attribute
  {
    private readonly Type[] _myBaseTypes;

    /// <summary>
    /// With no arguments, params passes an empty array, so BaseTypes is then empty rather than
    /// null; an explicit array argument is stored as that same array.
    /// </summary>
    public BaseTypeRequiredAttribute(params Type[] baseTypes)
    {
      _myBaseTypes = baseTypes;
    }

    public IEnumerable<Type> BaseTypes
    {
      [DebuggerStepThrough]
      get { return _myBaseTypes; }
    }
  }

  /// <summary>
  /// The class is unsealed and Inherited is false, so a subclass of a marked class is not itself
  /// marked.
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
  public class UsedImplicitlyAttribute : Attribute
  {
    [UsedImplicitly]
    public ImplicitUseFlags Flags { get; private set; }

    /// <summary>
    /// Chains to the flags constructor with Default, so both paths set Flags in one place.
    /// </summary>
    public UsedImplicitlyAttribute()
      : this(ImplicitUseFlags.Default)
    {
    }

    public UsedImplicitlyAttribute(ImplicitUseFlags flags)
    {
      Flags = flags;
    }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
  public class MeansImplicitUseAttribute : Attribute
  {
    [UsedImplicitly]
    public ImplicitUseFlags Flags { get; private set; }

    [UsedImplicitly]
    public MeansImplicitUseAttribute()
      : this(ImplicitUseFlags.Default)
    {
    }

    [UsedImplicitly]
    public MeansImplicitUseAttribute(ImplicitUseFlags flags)
    {
      Flags = flags;
    }
  }

  /// <summary>
  /// The condition an assertion method's parameter checks.
  /// </summary>
  public enum AssertionConditionType
  {
    IS_TRUE = 0,
    IS_FALSE = 1,
    IS_NULL = 2,
    IS_NOT_NULL = 3,
  }

  /// <summary>
  /// A bit set: Default (0) means no bits, and IncludeMembers (1) can be combined with later bits
  /// by bitwise OR.
  /// </summary>
  [Flags]
  public enum ImplicitUseFlags
  {
    Default = 0,
    IncludeMembers = 1,
  }

  /// <summary>
  /// Marks a method that changes no observable state.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
  public sealed class PureAttribute : Attribute
  {
  }
}
