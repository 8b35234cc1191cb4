/*
 * Embedded interop copy of the update search-scope enumeration; members take the implicit values 0
 * to 5, so their order must match the native values.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WUApiLib;

[TypeIdentifier("b596cc9f-56e5-419e-a622-e01bb457431e", "WUApiLib.SearchScope")]
public enum SearchScope
{
    searchScopeDefault,
    searchScopeMachineOnly,
    searchScopeCurrentUserOnly,
    searchScopeMachineAndCurrentUser,
    searchScopeMachineAndAllUsers,
    searchScopeAllUsers
}
