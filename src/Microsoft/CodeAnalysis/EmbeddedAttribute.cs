/*
 * Declares an empty, internal, sealed attribute type in the Microsoft.CodeAnalysis namespace.
 */
namespace Microsoft.CodeAnalysis;

using System;

internal sealed class EmbeddedAttribute : Attribute;
