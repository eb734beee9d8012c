namespace DTCOTimer.Droid.RefitInternalGenerated
{
    /// <summary>
    /// Marks types or members for the linker to keep, so they survive when the app is trimmed.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.AttributeUsage (global::System.AttributeTargets.Class |
        global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Delegate |
        global::System.AttributeTargets.Enum | global::System.AttributeTargets.Event |
        global::System.AttributeTargets.Field | global::System.AttributeTargets.Interface |
        global::System.AttributeTargets.Method | global::System.AttributeTargets.Property |
        global::System.AttributeTargets.Struct)]
    sealed class PreserveAttribute : global::System.Attribute {
        //
        // Summary:
        //     Specifies that all members of the type should be preserved. This includes all
        //     fields, properties, methods, and events. Alternatively, if the type is an enumeration,
        //     all enumeration members are preserved.
        public bool AllMembers;
        //
        // Summary:
        //     Specifies that any member optionally may be preserved. All conditional members
        //     must be preserved if the containing class is called locally by another preserved
        //     member. Conditional preservation is useful for satisfying loose dependency constraints,
        //     such as interface invocation. Conditional has no affect if it is specified without
        //     AllMembers or on a member, rather than a class.
        public bool Conditional;
        //
        // Summary:
        //     Initializes a new instance of the PreserveAttribute class.
        public PreserveAttribute(){}
    }
}
