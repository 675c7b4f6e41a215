/*
 * Builds object-creating delegates from metadata tokens. Bind resolves a delegate type and a
 * constructor against the module handle captured by the static constructor. It then emits a
 * dynamic method that forwards its arguments to that constructor and stores the delegate in each
 * static non-public field of the delegate type.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace temp {
    internal sealed class ConstructorDelegateBinder {
        private static readonly ModuleHandle moduleHandle;

        /// <summary>
        /// The module handle is taken only when LLZ.J() yields a type handle that maps to a
        /// non-null Type; otherwise it keeps its default value.
        /// </summary>
        static ConstructorDelegateBinder() {
            if (Type.GetTypeFromHandle(LLZ.J()) != null) {
                moduleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public ConstructorDelegateBinder() {
        }

        public static void Bind(int typeToken, int constructorToken, int genericTypeToken) {
            Type delegateType;
            ConstructorInfo constructor;
            object resolved;
            FieldInfo field;
            Delegate target;
            ParameterInfo[] parameters;
            int count;
            Type[] parameterTypes;
            int index;
            DynamicMethod stub;
            ILGenerator il;
            int argument;
            delegateType = Type.GetTypeFromHandle(moduleHandle.ResolveTypeHandle(typeToken));
            // With 16777215 (0xFFFFFF) the constructor handle is resolved alone; any other value
            // names a type whose handle supplies the generic context.
            if (genericTypeToken == 16777215) {
                resolved = MethodBase.GetMethodFromHandle(moduleHandle.ResolveMethodHandle(constructorToken));
            }
            else {
                resolved = MethodBase.GetMethodFromHandle(moduleHandle.ResolveMethodHandle(constructorToken), moduleHandle.ResolveTypeHandle(genericTypeToken));
            }
            constructor = MLZ.J(resolved);
            FieldInfo[] fields = delegateType.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField);
            for (int fieldIndex = 0; fieldIndex < (int)CLZ.J(fields); fieldIndex++) {
                field = fields[fieldIndex];
                // An exception for one field is swallowed, so that field stays unset and the loop
                // moves on.
                try {
                    parameters = constructor.GetParameters();
                    count = (int)XLZ.J(parameters);
                    parameterTypes = PLZ.J(count);
                    for (index = 0; index < count; index++) {
                        parameterTypes[index] = parameters[index].ParameterType;
                    }
                    // The stub returns the declaring type; owning it by the delegate type with
                    // skipVisibility set lets it call non-public constructors.
                    stub = new DynamicMethod(string.Empty, constructor.DeclaringType, parameterTypes, delegateType, true);
                    il = stub.GetILGenerator();
                    // Arguments are pushed in order. For a two-parameter constructor, count is 2,
                    // so the body is Ldarg_0, Ldarg_1, Newobj, Ret.
                    if (count > 0) {
                        il.Emit(OpCodes.Ldarg_0);
                    }
                    if (count > 1) {
                        il.Emit(OpCodes.Ldarg_1);
                    }
                    if (count > 2) {
                        il.Emit(OpCodes.Ldarg_2);
                    }
                    if (count > 3) {
                        il.Emit(OpCodes.Ldarg_3);
                    }
                    if (count > 4) {
                        for (argument = 4; argument < count; argument++) {
                            il.Emit(OpCodes.Ldarg_S, (byte)argument);
                        }
                    }
                    il.Emit(OpCodes.Newobj, constructor);
                    il.Emit(OpCodes.Ret);
                    // The delegate is created for delegateType itself, not for the field's
                    // declared type.
                    target = stub.CreateDelegate(delegateType);
                    field.SetValue(null, target);
                }
                catch (Exception) {
                }
            }
        }
    }
}
