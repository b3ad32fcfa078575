using AspectEventWiring;
using DorleRen.Framework.ErrorManage;
using DorleRen.Structure.Model.Aspect;
using Notifications;
using System;
using System.Base;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DorleRen.Structure.Model
{
    /// <summary>
    /// Base for logic components that call their own public methods by name. Each call runs the
    /// configured aspects before and after the target method, and the target runs on one cached
    /// instance per concrete type, not on the instance the call was made on.
    /// </summary>
    public abstract class LogicLayer : LogicModel
    {
        /// <summary>
        /// Keyed by the concrete runtime Type and holding one instance per type. It is filled only
        /// by CreateInstance and shared by every LogicLayer in the AppDomain.
        /// </summary>
        private static Hashtable AtomicReference;
        /// <summary>
        /// Keyed by the aspect's type name exactly as it appears in the attribute values, after
        /// trimming. It caches only aspects that loaded, so a name that failed is looked up again
        /// on the next call.
        /// </summary>
        private static Hashtable AspectModels;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object CreateInstance()
        {
            Type type;
            object instance;
            string assemblyFile;

            type = GetType();

            instance = AtomicReference[type];

            if (instance == null)
            {
                assemblyFile = type.Assembly.FullName;

                assemblyFile = assemblyFile.Substring(0, assemblyFile.IndexOf(","));

                // CreateInstance needs a public parameterless constructor on the type. Otherwise
                // no instance is produced here.
                instance = Assembly.Load(assemblyFile).CreateInstance(type.FullName);

                // Another thread may have stored an instance for this type since the lookup above,
                // in which case that stored instance is used.
                lock (AtomicReference) { if (AtomicReference.Contains(type)) { instance = AtomicReference[type]; } else { AtomicReference.Add(type, instance); } }
            }

            return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AspectModel LoadAspectModel(string typeName)
        {
            AspectModel returnValue;
            string fileName;
            string[] classFragments;
            int cutChars;
            int index;

            if (AspectModels.Contains(typeName)) { returnValue = AspectModels[typeName] as AspectModel; } else { returnValue = null; }

            if (returnValue == null)
            {
                fileName = typeName;
                // The number of dot-separated fragments sets how many prefixes are tried. A name
                // with no dot gives one fragment and no attempt, so null is returned.
                classFragments = typeName.Split('.');

                // For "Co.Aspects.Audit.LogRule" there are 4 fragments, which gives 3 tries:
                // "Co.Aspects.Audit", then "Co.Aspects", then "Co".
                for (index = 0; index < classFragments.Count() - 1; index++)
                {
                    cutChars = fileName.LastIndexOf('.');

                    if (cutChars > 0)
                    {
                        fileName = fileName.Substring(0, cutChars);
                    }

                    try
                    {
                        // The true argument makes the type lookup ignore case. A failed load, or a
                        // type that is not an AspectModel, simply moves on to the next shorter
                        // prefix.
                        returnValue = Assembly.Load(fileName).CreateInstance(typeName, true) as AspectModel;

                        if (returnValue != null)
                        {
                            lock (AspectModels) { if (AspectModels.Contains(typeName)) { returnValue = AspectModels[typeName] as AspectModel; } else { AspectModels.Add(typeName, returnValue); } }

                            return returnValue;
                        }
                    }
                    catch { }
                }
            }

            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PreProcess(AspectEventPublisher Instance, Type Type, string AssemblyName, string NamespaceName, string TypeName, ref object[] ReturnValue, ParameterInfo[] ParameterInfos, object[] Parameters)
        {
            bool continueWithMethodCall = true;
            string className;
            AspectModel aspectRule;
            AspectEventArgs eventArgs;
            ArrayList aspects;

            // Aspects are chosen by the runtime type's full name together with the method name,
            // which arrives here in the TypeName parameter.
            aspects = Instance.SelectAttributeValues(Type.FullName, TypeName);

            if (aspects.Count != 0)
            {
                // This is only logged when at least one aspect applies.
                ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Pre-processing aspects.");
            }

            foreach (object aspect in aspects)
            {
                className = aspect.ToString().Trim();
                aspectRule = LoadAspectModel(className);

                if (aspectRule == null)
                {
                    // A configured aspect that cannot be loaded stops the whole call before the
                    // target method runs.
                    throw new Exception(string.Format("Aspect-oriented Programming {0} could not be found. Please include {0} in your project.", className, className));
                }

                // Each aspect gets fresh args starting with Continue set to true, so one aspect's
                // cancel flag does not reach the next. All of them share the one-element
                // ReturnValue array, so a value written to it is visible to later aspects and to
                // the caller.
                eventArgs = new AspectEventArgs(true, AssemblyName, NamespaceName, TypeName, ref ReturnValue, ParameterInfos, Parameters);

                // Attach, raise and detach happen for each aspect so that every raise reaches only
                // the current aspect's handler.
                Instance.AddPreProcessHandler(new AspectEventHandler(aspectRule.PreProcess));
                Instance.RaisePreProcess(eventArgs);
                Instance.RemovePreProcessHandler(new AspectEventHandler(aspectRule.PreProcess));

                // Once set to false this result is never reset to true by a later aspect.
                if (!eventArgs.Continue) { continueWithMethodCall = false; } // An aspect cancels processing.
            }

            return continueWithMethodCall;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PostProcess(AspectEventPublisher Instance, Type Type, string AssemblyName, string NamespaceName, string TypeName, ref object[] ReturnValue, ParameterInfo[] ParameterInfos, object[] Parameters)
        {
            bool continueWithMethodCall = true;
            string className;
            AspectModel aspectRule;
            AspectEventArgs eventArgs;
            ArrayList aspects;

            aspects = Instance.SelectAttributeValues(Type.FullName, TypeName);

            if (aspects.Count != 0)
            {
                ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Post-processing aspects.");
            }

            foreach (object aspect in aspects)
            {
                className = aspect.ToString().Trim();
                aspectRule = LoadAspectModel(className);

                if (aspectRule == null)
                {
                    throw new Exception(string.Format("Aspect-oriented Programming {0} could not be found. Please include {0} in your project.", className, className));
                }

                eventArgs = new AspectEventArgs(true, AssemblyName, NamespaceName, TypeName, ref ReturnValue, ParameterInfos, Parameters);

                Instance.AddPostProcessHandler(new AspectEventHandler(aspectRule.PostProcess));
                Instance.RaisePostProcess(eventArgs);
                Instance.RemovePostProcessHandler(new AspectEventHandler(aspectRule.PostProcess));

                if (!eventArgs.Continue) { continueWithMethodCall = false; } // An aspect cancels processing.
            }

            return continueWithMethodCall;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object InvokeMethodWithGeneric(string MethodName, int GenericArgumentsCount, Type[] TypeArguments, params object[] Parameters)
        {
            MethodInfo mi = null;
            // This is a one-element array so that aspects can read or replace the result through
            // the shared reference. Element 0 is what gets returned.
            object[] returnValue = new object[1];

            try
            {
                AspectEventPublisher publisher;
                Type type;
                ParameterInfo[] parameterInfos;
                List<MethodInfo> methodInfoList;

                publisher = new AspectEventPublisher();
                type = GetType();
                methodInfoList = new List<MethodInfo>();

                foreach (MethodInfo genericMethodInfo in type.GetMethods()
                    .Where(p => p.Name == MethodName && p.IsGenericMethod && p.GetGenericArguments().Count() == GenericArgumentsCount))
                {
                    // MakeGenericMethod throws if the type arguments break the method's
                    // constraints. That exception ends the whole lookup rather than skipping this
                    // candidate.
                    MethodInfo methodInfo = genericMethodInfo.MakeGenericMethod(TypeArguments);

                    parameterInfos = methodInfo.GetParameters();

                    // Parameters must match the parameter count exactly. Optional and params
                    // parameters are not expanded.
                    if (parameterInfos.Length != Parameters.Length) { continue; }

                    methodInfoList.Add(methodInfo);

                    for (int index = 0; index < parameterInfos.Length; index++)
                    {
                        // A null argument fits a parameter that can hold null; any other argument fits a
                        // parameter of its own type, a base type or an interface it implements.
                        if (Parameters[index] == null ? parameterInfos[index].ParameterType.IsValueType && Nullable.GetUnderlyingType(parameterInfos[index].ParameterType) == null
                            : !parameterInfos[index].ParameterType.IsInstanceOfType(Parameters[index]))
                        {
                            methodInfoList.Remove(methodInfo);
                            break;
                        }
                    }
                }

                // Exactly one candidate must survive the matching, otherwise the call fails before
                // any aspect runs.
                switch (methodInfoList.Count)
                {
                    case 0:
                        throw new Exception("Method does not exist.");
                    case 1:
                        mi = methodInfoList[0];
                        break;
                    default:
                        throw new Exception("Multiple methods found. Pass type arguments for generic types.");
                }

                string assemblyName, typeName;

                // The declaring type's namespace is what gets passed as the assembly name to the
                // aspects.
                assemblyName = mi.DeclaringType.Namespace;
                typeName = mi.DeclaringType.Name;
                parameterInfos = mi.GetParameters();

                // When an aspect cancels, the target is skipped and element 0 keeps whatever the
                // aspects put there. If they put nothing, it stays null.
                if (PreProcess(publisher, type, assemblyName, typeName, MethodName, ref returnValue, parameterInfos, Parameters))
                {
                    returnValue[0] = mi.Invoke(CreateInstance(), Parameters);
                }

                // Post-processing runs whether or not the target ran.
                PostProcess(publisher, type, assemblyName, typeName, MethodName, ref returnValue, parameterInfos, Parameters);
            }
            catch (Exception ex)
            {
                // The new exception takes the message of the caught one and keeps that exception
                // as InnerException. Failures thrown by the target method arrive from Invoke
                // wrapped in a TargetInvocationException.
                throw new Exception(ex.Message, ex);
            }

            return returnValue[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object InvokeMethodAsyncWithGeneric(string MethodName, int GenericArgumentsCount, Type[] TypeArguments, params object[] Parameters)
        {
            MethodInfo mi = null;
            object[] returnValue = new object[1];

            try
            {
                AspectEventPublisher publisher;
                Type type;
                ParameterInfo[] parameterInfos;
                List<MethodInfo> methodInfoList;

                publisher = new AspectEventPublisher();
                type = GetType();
                methodInfoList = new List<MethodInfo>();

                foreach (MethodInfo genericMethodInfo in type.GetMethods()
                    .Where(p => p.Name == MethodName && p.IsGenericMethod && p.GetGenericArguments().Count() == GenericArgumentsCount))
                {
                    MethodInfo methodInfo = genericMethodInfo.MakeGenericMethod(TypeArguments);

                    parameterInfos = methodInfo.GetParameters();

                    if (parameterInfos.Length != Parameters.Length) { continue; }

                    methodInfoList.Add(methodInfo);

                    for (int index = 0; index < parameterInfos.Length; index++)
                    {
                        if (Parameters[index] == null ? parameterInfos[index].ParameterType.IsValueType && Nullable.GetUnderlyingType(parameterInfos[index].ParameterType) == null
                            : !parameterInfos[index].ParameterType.IsInstanceOfType(Parameters[index]))
                        {
                            methodInfoList.Remove(methodInfo);
                            break;
                        }
                    }
                }

                switch (methodInfoList.Count)
                {
                    case 0:
                        throw new Exception("Method does not exist.");
                    case 1:
                        mi = methodInfoList[0];
                        break;
                    default:
                        throw new Exception("Multiple methods found. Pass type arguments for generic types.");
                }

                string assemblyName, typeName;

                assemblyName = mi.DeclaringType.Namespace;
                typeName = mi.DeclaringType.Name;
                parameterInfos = mi.GetParameters();

                if (PreProcess(publisher, type, assemblyName, typeName, MethodName, ref returnValue, parameterInfos, Parameters))
                {
                    returnValue[0] = mi.Invoke(CreateInstance(), Parameters);
                }

                PostProcess(publisher, type, assemblyName, typeName, MethodName, ref returnValue, parameterInfos, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return returnValue[0];
        }

        /// <summary>
        /// Dynamically invokes a public method based on the specified parameters.
        /// </summary>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethod(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke.");

            MethodInfo mi = null;
            object[] returnValue = new object[1];

            try
            {
                AspectEventPublisher publisher;
                Type type;
                ParameterInfo[] parameterInfos;
                List<MethodInfo> methodInfoList;

                publisher = new AspectEventPublisher();
                type = GetType();
                methodInfoList = new List<MethodInfo>();

                #region First instance

                // Generic overloads with the same name are left out here and are reached through
                // InvokeMethod<T...>.
                foreach (MethodInfo methodInfo in type.GetMethods().Where(p => p.Name == MethodName && p.IsGenericMethod == false))
                {
                    parameterInfos = methodInfo.GetParameters();

                    // An empty Parameters array matches only parameterless overloads.
                    if (parameterInfos.Length != Parameters.Length) { continue; }

                    methodInfoList.Add(methodInfo);

                    for (int index = 0; index < parameterInfos.Length; index++)
                    {
                        if (Parameters[index] == null ? parameterInfos[index].ParameterType.IsValueType && Nullable.GetUnderlyingType(parameterInfos[index].ParameterType) == null
                            : !parameterInfos[index].ParameterType.IsInstanceOfType(Parameters[index]))
                        {
                            methodInfoList.Remove(methodInfo);
                            break;
                        }
                    }
                }

                switch (methodInfoList.Count)
                {
                    case 0:
                        throw new Exception("Method does not exist.");
                    case 1:
                        mi = methodInfoList[0];
                        break;
                    default:
                        throw new Exception("Multiple methods found. Pass type arguments for generic types.");
                }

                #endregion

                #region Second instance

                string assemblyName, typeName;

                assemblyName = mi.DeclaringType.Namespace;
                typeName = mi.DeclaringType.Name;
                parameterInfos = mi.GetParameters();

                if (PreProcess(publisher, type, assemblyName, typeName, MethodName, ref returnValue, parameterInfos, Parameters))
                {
                    // The method runs on the cached instance of this type, not on "this".
                    returnValue[0] = mi.Invoke(CreateInstance(), Parameters);
                }

                PostProcess(publisher, type, assemblyName, typeName, MethodName, ref returnValue, parameterInfos, Parameters);

                #endregion
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return returnValue[0];
        }

        /// <summary>
        /// Dynamically invokes a public method based on the specified parameters.
        /// </summary>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethodAsync(string MethodName, params object[] Parameters)
        {
            // This is logged under the InvokeMethod name, the same as the synchronous variant.
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke.");

            MethodInfo mi = null;
            object[] returnValue = new object[1];

            try
            {
                AspectEventPublisher publisher;
                Type type;
                ParameterInfo[] parameterInfos;
                List<MethodInfo> methodInfoList;

                publisher = new AspectEventPublisher();
                type = GetType();
                methodInfoList = new List<MethodInfo>();

                #region First instance

                foreach (MethodInfo methodInfo in type.GetMethods().Where(p => p.Name == MethodName && p.IsGenericMethod == false))
                {
                    parameterInfos = methodInfo.GetParameters();

                    if (parameterInfos.Length != Parameters.Length) { continue; }

                    methodInfoList.Add(methodInfo);

                    for (int index = 0; index < parameterInfos.Length; index++)
                    {
                        if (Parameters[index] == null ? parameterInfos[index].ParameterType.IsValueType && Nullable.GetUnderlyingType(parameterInfos[index].ParameterType) == null
                            : !parameterInfos[index].ParameterType.IsInstanceOfType(Parameters[index]))
                        {
                            methodInfoList.Remove(methodInfo);
                            break;
                        }
                    }
                }

                switch (methodInfoList.Count)
                {
                    case 0:
                        throw new Exception("Method does not exist.");
                    case 1:
                        mi = methodInfoList[0];
                        break;
                    default:
                        throw new Exception("Multiple methods found. Pass type arguments for generic types.");
                }

                #endregion

                #region Second instance

                string assemblyName, typeName;

                assemblyName = mi.DeclaringType.Namespace;
                typeName = mi.DeclaringType.Name;
                parameterInfos = mi.GetParameters();

                if (PreProcess(publisher, type, assemblyName, typeName, MethodName, ref returnValue, parameterInfos, Parameters))
                {
                    returnValue[0] = mi.Invoke(CreateInstance(), Parameters);
                }

                PostProcess(publisher, type, assemblyName, typeName, MethodName, ref returnValue, parameterInfos, Parameters);

                #endregion
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return returnValue[0];
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethod<T>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T).");

            // The count must equal the target's number of generic parameters. Candidates with any
            // other arity are filtered out before the types are applied.
            int genericArgumentsCount = 1;
            Type[] typeArguments = new Type[] { typeof(T) };

            try
            {
                return InvokeMethodWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T1">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T2">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethod<T1, T2>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T1, T2).");

            int genericArgumentsCount = 2;
            Type[] typeArguments = new Type[] { typeof(T1), typeof(T2) };

            try
            {
                return InvokeMethodWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T1">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T2">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T3">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethod<T1, T2, T3>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T1, T2, T3).");

            int genericArgumentsCount = 3;
            Type[] typeArguments = new Type[] { typeof(T1), typeof(T2), typeof(T3) };

            try
            {
                return InvokeMethodWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T1">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T2">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T3">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T4">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethod<T1, T2, T3, T4>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T1, T2, T3, T4).");

            int genericArgumentsCount = 4;
            Type[] typeArguments = new Type[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4) };

            try
            {
                return InvokeMethodWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T1">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T2">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T3">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T4">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T5">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethod<T1, T2, T3, T4, T5>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T1, T2, T3, T4, T5).");

            int genericArgumentsCount = 5;
            Type[] typeArguments = new Type[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5) };

            try
            {
                return InvokeMethodWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethodAsync<T>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T).");

            int genericArgumentsCount = 1;
            Type[] typeArguments = new Type[] { typeof(T) };

            try
            {
                return InvokeMethodAsyncWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T1">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T2">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethodAsync<T1, T2>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T1, T2).");

            int genericArgumentsCount = 2;
            Type[] typeArguments = new Type[] { typeof(T1), typeof(T2) };

            try
            {
                return InvokeMethodAsyncWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T1">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T2">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T3">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethodAsync<T1, T2, T3>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T1, T2, T3).");

            int genericArgumentsCount = 3;
            Type[] typeArguments = new Type[] { typeof(T1), typeof(T2), typeof(T3) };

            try
            {
                return InvokeMethodAsyncWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T1">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T2">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T3">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T4">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethodAsync<T1, T2, T3, T4>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T1, T2, T3, T4).");

            int genericArgumentsCount = 4;
            Type[] typeArguments = new Type[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4) };

            try
            {
                return InvokeMethodAsyncWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Dynamically invokes a public generic method based on the specified parameters.
        /// </summary>
        /// <typeparam name="T1">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T2">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T3">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T4">Type argument of the generic method to invoke.</typeparam>
        /// <typeparam name="T5">Type argument of the generic method to invoke.</typeparam>
        /// <param name="MethodName">Method name to invoke.</param>
        /// <param name="Parameters">Parameters to pass to the invoked method.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object InvokeMethodAsync<T1, T2, T3, T4, T5>(string MethodName, params object[] Parameters)
        {
            ApplicationContext.PlatformCulture(typeof(LogicLayer).FullName, nameof(LogicLayer.InvokeMethod) + "(string MethodName, params object[] Parameters)", ApplicationContext.TypeId.Method, "Ready to invoke(T1, T2, T3, T4, T5).");

            int genericArgumentsCount = 5;
            Type[] typeArguments = new Type[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5) };

            try
            {
                return InvokeMethodAsyncWithGeneric(MethodName, genericArgumentsCount, typeArguments, Parameters);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Get property.
        /// </summary>
        /// <param name="PropertyName">Name of the property to read.</param>
        /// <returns>A type of object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetProperty(string PropertyName)
        {
            try
            {
                return GetType().GetProperty(PropertyName).GetGetMethod().Invoke(CreateInstance(), null);
            }
            catch (Exception ex)
            {
                new Error().PrintError(Convert.ToInt32(ErrorCodes.TracingDemoID.DemoG).ToString(), ex);

                throw new Exception(ex.Message, ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator LogicLayer(Type t)
        {
            string assemblyFile;

            assemblyFile = t.Assembly.FullName;

            return Assembly.Load(assemblyFile).CreateInstance(t.FullName) as LogicLayer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LogicLayer()
        {
            AtomicReference = new Hashtable();
            AspectModels = new Hashtable();
        }
    }
}
