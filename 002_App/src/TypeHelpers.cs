/// <summary>
/// Reflection helpers that take a type apart into its array, by-ref and pointer layers and then
/// rebuild it. CollectTypeModifiers reads the layers from a Type, and ParseTypeModifiers reads them
/// from the suffixes of a type name. Both push the outermost layer first, so ApplyTypeModifiers,
/// which pops the innermost first, rewraps the element type in the right order. GetTypeCode maps a
/// type to an int through a fixed table, with fallbacks for arrays, enums, nullables, other value
/// types and everything else.
/// </summary>
internal static class TypeHelpers {
    public static readonly System.Type ObjectType = typeof(object);
    public static readonly System.Type ValueTypeType = typeof(System.ValueType);
    public static readonly System.Type EnumType = typeof(System.Enum);
    public static readonly System.Type NullableDefinition = typeof(System.Nullable<>);
    public static readonly System.Reflection.Assembly DeclaringAssembly = typeof(TypeHelpers).Assembly;
    public static bool IsNullableType(System.Type type) {
        // The definition check excludes the open Nullable<> itself, so only constructed forms such
        // as int? return true.
        if (type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == NullableDefinition) {
            return true;
        }
        return false;
    }
    public static System.Type StripElementTypes(System.Type type) {
        // Peels every layer; for example, int[]& becomes int.
        while (type.HasElementType) {
            type = type.GetElementType();
        }
        return type;
    }
    public static System.Type UnwrapElementType(System.Type type) {
        // Removes one by-ref or pointer layer but keeps arrays, so int& becomes int while int[]
        // stays int[].
        if (type.HasElementType && !type.IsArray) {
            type = type.GetElementType();
        }
        return type;
    }
    public static System.Collections.Generic.Stack<TypeModifier> CollectTypeModifiers(System.Type type) {
        System.Collections.Generic.Stack<TypeModifier> modifiers = new System.Collections.Generic.Stack<TypeModifier>();
        // Walks inward from the outermost layer; for int[]&, the by-ref entry is pushed first and
        // the array entry ends up on top.
        for (; type.HasElementType; type = type.GetElementType()) {
            if (type.IsArray) {
                modifiers.Push(new TypeModifier{Kind = 0, Rank = type.GetArrayRank()});
            } else if (type.IsByRef) {
                modifiers.Push(new TypeModifier{Kind = 1});
            } else if (type.IsPointer) {
                modifiers.Push(new TypeModifier{Kind = 2});
            }
        }
        return modifiers;
    }
    public static System.Collections.Generic.Stack<TypeModifier> ParseTypeModifiers(string typeName) {
        System.Collections.Generic.Stack<TypeModifier> stack = new System.Collections.Generic.Stack<TypeModifier>();
        while (true) {
            // Each pass strips one known suffix from the end of the name and pushes its modifier,
            // stopping when no known suffix remains.
            if (typeName.EndsWith(StringResolver.GetString(1913259673), System.StringComparison.Ordinal)) {
                stack.Push(new TypeModifier{Kind = 1});
                typeName = typeName.Substring(0, typeName.Length - 1);
            } else if (typeName.EndsWith(StringResolver.GetString(1913259681), System.StringComparison.Ordinal)) {
                stack.Push(new TypeModifier{Kind = 2});
                typeName = typeName.Substring(0, typeName.Length - 1);
            } else if (typeName.EndsWith(StringResolver.GetString(1913259689), System.StringComparison.Ordinal)) {
                stack.Push(new TypeModifier{Kind = 0, Rank = 1});
                typeName = typeName.Substring(0, typeName.Length - 2);
            } else if (typeName.EndsWith(StringResolver.GetString(1913259696), System.StringComparison.Ordinal)) {
                int rank = 1;
                int bracketIndex = -1;
                // Scans leftward from the character before the suffix. Each comma raises the rank
                // and '[' ends the scan, so two commas give rank 3; any other character throws.
                for (int position = typeName.Length - 2; position >= 0; position--) {
                    switch (typeName[position]) {
                    default:
                        throw new System.InvalidOperationException(StringResolver.GetString(1913259711));
                    case '[':
                        bracketIndex = position;
                        position = -1;
                        break;
                    case ',':
                        rank++;
                        break;
                    }
                }
                // Reached when the start of the name is passed without finding '['.
                if (bracketIndex < 0) {
                    throw new System.InvalidOperationException(StringResolver.GetString(1913259849));
                }
                typeName = typeName.Substring(0, bracketIndex);
                stack.Push(new TypeModifier{Kind = 0, Rank = rank});
            } else {
                break;
            }
        }
        return stack;
    }
    public static System.Type ApplyTypeModifiers(System.Type type, System.Collections.Generic.Stack<TypeModifier> modifiers) {
        while (modifiers.Count > 0) {
            TypeModifier modifier = modifiers.Pop();
            // Kinds other than 0, 1 and 2 are popped and ignored.
            switch (modifier.Kind) {
            case 0:
                // Rank 1 uses the parameterless overload, because MakeArrayType(1) yields a
                // multidimensional rank-1 type rather than a plain vector such as int[].
                type = ((modifier.Rank != 1) ? type.MakeArrayType(modifier.Rank) : type.MakeArrayType());
                break;
            case 1:
                type = type.MakeByRefType();
                break;
            case 2:
                type = type.MakePointerType();
                break;
            }
        }
        return type;
    }
    public static int GetTypeCode(System.Type type) {
        // Table entries win first, so string gives 6 before the reference-type fallback of 0.
        if (PrimitiveCodes.CodeByType.TryGetValue(type, out var code)) {
            return code;
        }
        if (type.IsArray) {
            return 13;
        }
        if (type.IsValueType) {
            // Enums are tested before Nullable. An int? is not an Enum subclass, so it gets 4,
            // while a plain struct gets 18.
            if (type.IsSubclassOf(EnumType)) {
                return 21;
            }
            if (IsNullableType(type)) {
                return 4;
            }
            return 18;
        }
        return 0;
    }

    private static class PrimitiveCodes
    {
        public static readonly System.Collections.Generic.Dictionary<System.Type, int> CodeByType = new System.Collections.Generic.Dictionary<System.Type, int>
        {
            { typeof(object), 11 },
            { typeof(byte), 7 },
            { typeof(sbyte), 1 },
            { typeof(short), 5 },
            { typeof(int), 10 },
            { typeof(long), 22 },
            { typeof(ushort), 15 },
            { typeof(uint), 24 },
            { typeof(ulong), 14 },
            { typeof(nint), 26 },
            { typeof(nuint), 3 },
            { typeof(float), 16 },
            { typeof(double), 17 },
            { typeof(bool), 19 },
            { typeof(char), 8 },
            { typeof(string), 6 }
        };
    }
}
