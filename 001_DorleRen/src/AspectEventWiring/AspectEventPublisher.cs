/*
 * Keeps two multicast handler chains, one for pre-processing and one for post-processing, and
 * raises each with itself as sender. Handlers are added and removed through lock-free
 * compare-and-swap loops, so concurrent changes to the same chain don't lose updates. A separate
 * query loads XML from a configured file, selects nodes with a formatted XPath and collects one
 * trimmed attribute value per node.
 */
using System;
using System.Threading;
using System.Xml;
using System.Collections;
using System.Runtime.CompilerServices;

using Notifications;
using PathUtilities;

using DorleRen.Structure.Model.Aspect;

namespace AspectEventWiring
{
	internal sealed class AspectEventPublisher
	{
		/// <summary>
		/// Null until the first add. Combine and Remove return new delegates, so the field is only
		/// ever swapped whole.
		/// </summary>
		private AspectEventHandler preProcess;
		private AspectEventHandler postProcess;
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void AddPreProcessHandler(AspectEventHandler e)
		{
			// Snapshot, then retry. CompareExchange installs the new chain only if preProcess
			// still equals the snapshot; otherwise it returns the newer value, which becomes the
			// next snapshot. Without the loop, a concurrent add could be overwritten.
			AspectEventHandler current = preProcess;
			AspectEventHandler original;
			do
			{
				original = current;
				// Combining with a null snapshot yields e itself. Adding a handler twice puts it
				// in the chain twice, so it runs twice per raise.
				AspectEventHandler combined = (AspectEventHandler)CombineDelegates(original, e);
				current = Interlocked.CompareExchange(ref preProcess, combined, original);
			}
			while ((Object)current != (Object)original);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void RemovePreProcessHandler(AspectEventHandler e)
		{
			AspectEventHandler current = preProcess;
			AspectEventHandler original;
			do
			{
				original = current;
				// Delegate.Remove drops the last matching occurrence. If e is absent, the snapshot
				// comes back unchanged; removing the only handler leaves null.
				AspectEventHandler remaining = (AspectEventHandler)RemoveDelegate(original, e);
				current = Interlocked.CompareExchange(ref preProcess, remaining, original);
			}
			while ((Object)current != (Object)original);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void AddPostProcessHandler(AspectEventHandler e)
		{
			AspectEventHandler current = postProcess;
			AspectEventHandler original;
			do
			{
				original = current;
				AspectEventHandler combined = (AspectEventHandler)CombineDelegates(original, e);
				current = Interlocked.CompareExchange(ref postProcess, combined, original);
			}
			while ((Object)current != (Object)original);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void RemovePostProcessHandler(AspectEventHandler e)
		{
			AspectEventHandler current = postProcess;
			AspectEventHandler original;
			do
			{
				original = current;
				AspectEventHandler remaining = (AspectEventHandler)RemoveDelegate(original, e);
				current = Interlocked.CompareExchange(ref postProcess, remaining, original);
			}
			while ((Object)current != (Object)original);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaisePreProcess(AspectEventArgs e)
		{
			// The field is read once and passed as a value, so handlers added or removed during
			// the call don't change which chain runs.
			InvokeHandler(preProcess, this, e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaisePostProcess(AspectEventArgs e)
		{
			postProcess(this, e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ArrayList SelectAttributeValues(String e, String i)
		{
			ArrayList values = new ArrayList();
			XmlDocument document = new XmlDocument();
			// A null resolver keeps LoadXml from fetching external DTDs or entities.
			document.XmlResolver = null;
			// The file path comes from a resource string, is resolved by
			// ConfigLoader.ResolveFilePath and is read through ConfigLoader.ReadCachedFile.
			document.LoadXml((String)UnwrapString(ProcessString(LookupString(106))));
			// e and i are the two format arguments of a resource-held XPath template.
			String path = (String)FormatText(Resources.ResourceStrings.qx67IuhTRW(10490), e, i);
			XmlNodeList nodes = (XmlNodeList)SelectNodeList(document, path);
			for (Int32 t = 0; t < nodes.Count; t++)
			{
				// Reads the attribute named by another resource string and trims its value.
				// Results follow document order, and the list is empty when nothing matches.
				String value = (String)TrimText(GetNodeValue(GetAttributeByName(GetAttributes(nodes.Item(t)), LookupString(1964))));
				values.Add(value);
			}
			return values;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object CombineDelegates(Object e, Object i)
		{
			return Delegate.Combine((Delegate)e, (Delegate)i);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object RemoveDelegate(Object e, Object i)
		{
			return Delegate.Remove((Delegate)e, (Delegate)i);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeHandler(Object e, Object i, Object o)
		{
			((AspectEventHandler)e)(i, (AspectEventArgs)o);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object LookupString(Int32 e)
		{
			return Resources.ResourceStrings.qx67IuhTRW(e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object ProcessString(Object e)
		{
			return ConfigLoader.ResolveFilePath((String)e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object UnwrapString(Object e)
		{
			return ConfigLoader.ReadCachedFile((String)e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object FormatText(Object e, Object i, Object o)
		{
			return String.Format((String)e, i, o);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object SelectNodeList(Object e, Object i)
		{
			return ((XmlNode)e).SelectNodes((String)i);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object GetAttributes(Object e)
		{
			return ((XmlNode)e).Attributes;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object GetAttributeByName(Object e, Object i)
		{
			return ((XmlAttributeCollection)e)[(String)i];
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object GetNodeValue(Object e)
		{
			return ((XmlNode)e).Value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Object TrimText(Object e)
		{
			return ((String)e).Trim();
		}
	}
}
