/*
 * Holds two multicast handler fields, each with add and remove methods that update it without
 * locks and a raise method that invokes it, plus a query that runs an XPath built from its
 * arguments over a fixed embedded XML document. Callers register through the add methods before
 * raising, and the raise methods pass this instance as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
namespace AspectEventSources {
    internal sealed class AspectEventSource {
        private AspectEventHandler aspectRaised;
        private AspectEventHandler aspectChanged;
        /// <summary>
        /// Retries until CompareExchange swaps in the combined delegate against the same value that
        /// was read; if another thread changed the field meanwhile, the loop rereads and combines
        /// again, so no subscription is lost.
        /// </summary>
        internal void AddAspectRaised(AspectEventHandler value) {
            AspectEventHandler original;
            AspectEventHandler current = aspectRaised;
            do {
                original = current;
                current = System.Threading.Interlocked.CompareExchange<AspectEventHandler>(ref aspectRaised, (AspectEventHandler)Delegate.Combine(original, value), original);
            } while (current != original);
        }
        /// <summary>
        /// Same retry loop as adding; removing a handler that was never added leaves the field
        /// unchanged.
        /// </summary>
        internal void RemoveAspectRaised(AspectEventHandler value) {
            AspectEventHandler original;
            AspectEventHandler current = aspectRaised;
            do {
                original = current;
                current = System.Threading.Interlocked.CompareExchange<AspectEventHandler>(ref aspectRaised, (AspectEventHandler)Delegate.Remove(original, value), original);
            } while (current != original);
        }
        internal void AddAspectChanged(AspectEventHandler value) {
            AspectEventHandler original;
            AspectEventHandler current = aspectChanged;
            do {
                original = current;
                current = System.Threading.Interlocked.CompareExchange<AspectEventHandler>(ref aspectChanged, (AspectEventHandler)Delegate.Combine(original, value), original);
            } while (current != original);
        }
        internal void RemoveAspectChanged(AspectEventHandler value) {
            AspectEventHandler original;
            AspectEventHandler current = aspectChanged;
            do {
                original = current;
                current = System.Threading.Interlocked.CompareExchange<AspectEventHandler>(ref aspectChanged, (AspectEventHandler)Delegate.Remove(original, value), original);
            } while (current != original);
        }
        internal void OnAspectRaised(DorleRen.Structure.Model.Aspect.AspectEventArgs e) {
            // Copies the field to a local first, so a concurrent removal that empties the field
            // between the null check and the call cannot cause a null invocation.
            AspectEventHandler handler = aspectRaised;
            if (handler != null) handler(this, e);
        }
        internal void OnAspectChanged(DorleRen.Structure.Model.Aspect.AspectEventArgs e) {
            AspectEventHandler handler = aspectChanged;
            if (handler != null) handler(this, e);
        }
        /// <summary>
        /// Returns an empty list when nothing matches; otherwise it holds one trimmed attribute
        /// value per matched node, in document order.
        /// </summary>
        internal ArrayList SelectAttributeValues(string mapping, string filter) {
            ArrayList result = new ArrayList();
            XmlDocument document = new XmlDocument();
            // The document is parsed again on every call from embedded text, so results depend
            // only on that text and the two arguments.
            document.LoadXml(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String("PEN1c3RvbUF0dHJpYnV0ZXMgeG1sbnM6eHNpPSJodHRwOi8vd3d3LnczLm9yZy8yMDAxL1hNTFNjaGVtYS1pbnN0YW5jZSIgeG1sbnM6eHNkPSJodHRwOi8vd3d3LnczLm9yZy8yMDAxL1hNTFNjaGVtYSI+PC9DdXN0b21BdHRyaWJ1dGVzPg==")));
            // mapping fills the format's first placeholder and filter its second, and both are
            // inserted into the expression unescaped.
            string xpath = (string)string.Format(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String("Ly97MH1BdHRyaWJ1dGVNYXBwaW5nL0ZvcntbIHZhbHVlID0gJ3t7MH19JyBdfXtbIGRvbWFpbiA9ICd7ezF9fScgXX18KA==")), mapping, filter);
            XmlNodeList nodes = document.SelectNodes(xpath);
            for(int index = 0; index < nodes.Count; index++) {
                string value = (string)nodes.Item(index).Attributes[System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String("dmFsdWU="))].Value.Trim();
                result.Add(value);
            }
            return result;
        }
    }
}
