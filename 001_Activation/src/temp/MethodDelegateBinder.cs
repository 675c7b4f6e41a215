/*
 * Binds static non-public delegate fields to a method named by metadata tokens, resolved against
 * the module handle captured by the static constructor. A static method is wrapped directly with
 * Delegate.CreateDelegate. An instance method instead gets a dynamic stub whose first parameter
 * carries the receiver, followed by the method's own parameters. A failure while binding one field
 * is swallowed and leaves that field unset.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace temp {
    internal sealed class MethodDelegateBinder {
        private static readonly ModuleHandle moduleHandle;

        /// <summary>
        /// The module handle is set only when LLZ.J() yields a type handle mapping to a non-null
        /// Type.
        /// </summary>
        static MethodDelegateBinder() {
            if (Type.GetTypeFromHandle(LLZ.J()) != null) {
                moduleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public MethodDelegateBinder() {
        }

        public static void Bind(int typeToken, int methodToken, int genericTypeToken) {
            Type delegateType;
            MethodInfo method;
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
            // With 16777215 (0xFFFFFF) the method handle is resolved alone; otherwise the handle
            // from genericTypeToken gives the generic context.
            if (genericTypeToken == 16777215) {
                resolved = MethodBase.GetMethodFromHandle(moduleHandle.ResolveMethodHandle(methodToken));
            }
            else {
                resolved = MethodBase.GetMethodFromHandle(moduleHandle.ResolveMethodHandle(methodToken), moduleHandle.ResolveTypeHandle(genericTypeToken));
            }
            method = TLZ.J(resolved);
            FieldInfo[] fields = delegateType.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField);
            int fieldIndex = 0;
            while (fieldIndex < (int)CLZ.J(fields)) {
                field = fields[fieldIndex];
                try {
                    // A static method needs no stub, so the delegate is built for the field's
                    // declared type.
                    if (method.IsStatic) {
                        target = Delegate.CreateDelegate(field.FieldType, method);
                    }
                    else {
                        parameters = method.GetParameters();
                        // One extra slot is added for the receiver, which becomes argument 0.
                        count = (int)XLZ.J(parameters) + 1;
                        parameterTypes = PLZ.J(count);
                        // A value-type receiver must be passed as a managed pointer, hence the
                        // by-ref type; other receivers use the type from KLZ.J().
                        if (method.DeclaringType.IsValueType) {
                            parameterTypes[0] = method.DeclaringType.MakeByRefType();
                        }
                        else {
                            parameterTypes[0] = Type.GetTypeFromHandle(KLZ.J());
                        }
                        for (index = 1; index < count; index++) {
                            parameterTypes[index] = parameters[index - 1].ParameterType;
                        }
                        stub = new DynamicMethod(string.Empty, method.ReturnType, parameterTypes, delegateType, true);
                        il = stub.GetILGenerator();
                        // Example: an instance method with two parameters gives count 3, so the
                        // stub loads arguments 0, 1 and 2 before the call.
                        il.Emit(OpCodes.Ldarg_0);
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
                        // Fields flagged family-or-assembly get Callvirt, which dispatches
                        // virtually; all other fields get a direct Call.
                        il.Emit(field.IsFamilyOrAssembly ? OpCodes.Callvirt : OpCodes.Call, method);
                        il.Emit(OpCodes.Ret);
                        target = stub.CreateDelegate(delegateType);
                    }
                    field.SetValue(null, target);
                }
                catch (Exception) {
                }
                // The index advances after the try block, so a field that throws is skipped rather
                // than retried.
                fieldIndex++;
            }
        }
    }
}
