/*
 * Flag enums for code-analysis hints: how a member affects a collection, and which entities and
 * kinds of use count as implicitly used. Composite values are bitwise ORs of single bits.
 * UpdatedContent is 2 | 4 = 6, so it also sets the ModifyExistingContent bit, and mask or HasFlag
 * tests must allow for that.
 */
using System;

namespace SyvoVex.Views.Annotations
{
    /// <summary>
    /// Specifies how a method, constructor invocation, or property access
    /// over collection type affects the contents of the collection.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// Method does not use or modify content of the collection.
        /// </summary>
        None = 0,

        /// <summary>
        /// Method only read content of the collection but does not modify it.
        /// </summary>
        Read = 1,

        /// <summary>
        /// Method can change content of the collection but does not add new elements.
        /// </summary>
        ModifyExistingContent = 2,

        /// <summary>
        /// Method can add new elements to the collection.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }

    /// <summary>
    /// Specify what is considered to be used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// This refers to Itself before its declaration, which C# allows, so its value is 1.
        /// </summary>
        Default = Itself,
        /// <summary>
        /// The single bit 1, which WithMembers combines with Members to give 1 | 2 = 3.
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Members of entity marked with attribute are considered used.
        /// </summary>
        Members = 2,

        /// <summary>
        /// Entity marked with attribute and all its members considered used.
        /// </summary>
        WithMembers = Itself | Members
    }

    /// <summary>
    /// Kinds of implicit use, each a single bit that can be combined with the others.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Equals 1 | 2 | 4 = 7, which is every kind except
        /// InstantiatedNoFixedConstructorSignature, whose bit 8 stays clear.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Only entity marked with attribute considered used
        /// when accessed explicitly.
        /// </summary>
        Access = 1,

        /// <summary>
        /// Indicates implicit assignment to a member.
        /// </summary>
        Assign = 2,

        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Indicates implicit instantiation of a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }
}
