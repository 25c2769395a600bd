using System.Diagnostics.CodeAnalysis;

// This file is used by Code Analysis to maintain SuppressMessage
// attributes that are applied to this project.
// Project-level suppressions either have no target or are given
// a specific target and scoped to a namespace, type, member, etc.

#region Targeted for Microsoft.Design.VisualBasic.Rules.dll

[assembly: SuppressMessage("Microsoft.Design.VisualBasic", "US1000:AddNamespaceToMyTemplate", Scope = "member", Target = "My")]

#endregion


[assembly: SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Scope = "member", Target = "My.MyProject.#AddUsersToApplicationSecurity()")]
[assembly: SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Scope = "member", Target = "My.MyProject.#MyForms")]
[assembly: SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Scope = "member", Target = "My.MyProject.#MyWebServices")]
