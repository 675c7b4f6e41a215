/*
 * Builds delegates that run a value type's constructor on existing storage. Bind resolves the
 * delegate type and constructor from tokens, then emits a void stub taking a reference to the
 * value followed by the constructor's parameters. The resulting delegate is stored in each static
 * non-public field of the delegate type, and a field whose setup throws is left unset.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace temp {
    internal sealed class ValueTypeConstructorDelegateBinder {
        private static readonly ModuleHandle moduleHandle;

        /// <summary>
        /// The module handle is captured only if LLZ.J() yields a handle mapping to a non-null
        /// Type.
        /// </summary>
        static ValueTypeConstructorDelegateBinder() {
            if (Type.GetTypeFromHandle(LLZ.J()) != null) {
                moduleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public ValueTypeConstructorDelegateBinder() {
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
            // With 16777215 (0xFFFFFF) no generic context is used; otherwise genericTypeToken
            // supplies it.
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
                try {
                    parameters = constructor.GetParameters();
                    count = (int)XLZ.J(parameters) + 1;
                    parameterTypes = PLZ.J(count);
                    // Calling a struct constructor with Call instead of Newobj initialises the
                    // value in place through this managed pointer, which is why the stub returns
                    // nothing.
                    parameterTypes[0] = constructor.DeclaringType.MakeByRefType();
                    for (index = 1; index < count; index++) {
                        parameterTypes[index] = parameters[index - 1].ParameterType;
                    }
                    // Owning the stub by the delegate type with skipVisibility set lets it reach
                    // non-public constructors.
                    stub = new DynamicMethod(string.Empty, null, parameterTypes, delegateType, true);
                    il = stub.GetILGenerator();
                    // count is at least 1 here, so argument 0 is always loaded. For a
                    // one-parameter constructor, count is 2, giving Ldarg_0, Ldarg_1, Call, Ret.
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
                    il.Emit(OpCodes.Call, constructor);
                    il.Emit(OpCodes.Ret);
                    target = stub.CreateDelegate(delegateType);
                    field.SetValue(null, target);
                }
                catch (Exception) {
                }
            }
        }
    }
}
