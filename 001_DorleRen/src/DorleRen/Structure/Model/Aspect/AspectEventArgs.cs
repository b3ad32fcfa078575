/*
 * Carries one intercepted call to aspect handlers: a Continue flag they can change, plus a nested
 * record of the call's namespace, class, method, parameters and return slot.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DorleRen.Structure.Model.Aspect
{
	public sealed class AspectEventArgs : EventArgs
	{
		/// <summary>
		/// Set by the constructor and writable by any handler. This type only stores it; acting on
		/// it is left to the code that raised the event.
		/// </summary>
		private Boolean continueProcessing;
		private MethodInfoByAspect methodInfo;
		public Boolean Continue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return continueProcessing;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				continueProcessing = value;
			}
		}
		public MethodInfoByAspect MethodInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return methodInfo;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal AspectEventArgs(Boolean Continue, String NamespaceName, String ClassName, String MethodName, ref Object[] ReturnValue, ParameterInfo[] ParameterInfos, Object[] ParameterValues)
		{
			continueProcessing = Continue;
			// ReturnValue arrives by ref, but only the array reference is kept.
			methodInfo = new MethodInfoByAspect(NamespaceName, ClassName, MethodName, ref ReturnValue, ParameterInfos, ParameterValues);
		}
		public sealed class MethodInfoByAspect
		{
			private String namespaceName;
			private String className;
			private String methodName;
			/// <summary>
			/// This is the caller's array, not a copy. Setting ReturnValue writes into its element
			/// 0, so the caller sees a value that a handler replaced.
			/// </summary>
			private Object[] returnValue;
			private ParameterInfo[] parameterInfos;
			private Object[] parameterValues;
			public String NamespaceName
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return namespaceName;
				}
			}
			public String ClassName
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return className;
				}
			}
			public String MethodName
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return methodName;
				}
			}
			public Object ReturnValue
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// Only index 0 is used, so the array must have at least one element.
					return returnValue[0];
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					returnValue[0] = value;
				}
			}
			public ParameterInfo[] ParameterInfos
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return parameterInfos;
				}
			}
			public Object[] ParameterValues
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// Returns the stored array itself, so editing its elements edits the array
					// given to the constructor. The setter only replaces this object's reference.
					return parameterValues;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					parameterValues = value;
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal MethodInfoByAspect(String NamespaceName, String ClassName, String MethodName, ref Object[] ReturnValue, ParameterInfo[] ParameterInfos, Object[] ParameterValues)
			{
				namespaceName = NamespaceName;
				className = ClassName;
				methodName = MethodName;
				returnValue = ReturnValue;
				parameterInfos = ParameterInfos;
				parameterValues = ParameterValues;
			}
		}
	}
}
