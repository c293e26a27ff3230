// Stand-in for a script engine's JavaScript array object, which reaches a COM control as an object
// whose "length" and index properties "0", "1", ... are read late-bound. Each array is an instance
// of a type made with System.Reflection.Emit that has those properties.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace ScriptEngine
{
    public static class JavaScriptArray
    {
        private static readonly ModuleBuilder Module = AppDomain.CurrentDomain
            .DefineDynamicAssembly(new AssemblyName("JavaScriptArrays"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("JavaScriptArrays");
        private static readonly Dictionary<int, Type> TypesByLength = new Dictionary<int, Type>();

        /// <summary>
        /// A JavaScript array of the items; an item may itself be such an array.
        /// </summary>
        public static object Create(object[] items)
        {
            Type type;
            if (!TypesByLength.TryGetValue(items.Length, out type))
                TypesByLength[items.Length] = type = DefineType(items.Length);
            return Activator.CreateInstance(type, new object[] { items });
        }

        private static Type DefineType(int length)
        {
            TypeBuilder type = Module.DefineType("JavaScriptArray" + length, TypeAttributes.Public);
            FieldBuilder items = type.DefineField("items", typeof(object[]), FieldAttributes.Private);

            ILGenerator il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(object[]) }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, items);
            il.Emit(OpCodes.Ret);

            il = DefineProperty(type, "length", typeof(int), items);
            il.Emit(OpCodes.Ldlen);
            il.Emit(OpCodes.Conv_I4);
            il.Emit(OpCodes.Ret);
            for (int i = 0; i < length; i++)
            {
                il = DefineProperty(type, i.ToString(), typeof(object), items);
                il.Emit(OpCodes.Ldc_I4, i);
                il.Emit(OpCodes.Ldelem_Ref);
                il.Emit(OpCodes.Ret);
            }
            return type.CreateType();
        }

        /// <summary>
        /// Defines a read-only property and returns its getter's IL, with the items already loaded.
        /// </summary>
        private static ILGenerator DefineProperty(TypeBuilder type, string name, Type propertyType, FieldInfo items)
        {
            MethodBuilder getter = type.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, propertyType, Type.EmptyTypes);
            type.DefineProperty(name, PropertyAttributes.None, propertyType, Type.EmptyTypes).SetGetMethod(getter);
            ILGenerator il = getter.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, items);
            return il;
        }
    }
}
