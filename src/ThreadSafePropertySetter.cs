using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace Belveza.Forms
{
    /// <summary>
    /// Using this class you can call methods and access properties from another thread 
    /// than that of the controls (or the classes the properties reside in)
    /// The only thing to do is to creat a ThreadSafePropertySetter with a reference to a 
    /// control, form or the class itself on start-up. That reference to an object of the type 
    /// that implements System.ComponentModel.ISynchronizeInvoke must be passed in to the 
    /// constructor.
    /// </summary>
    public class ThreadSafePropertySetter
    {
        /// <summary>
        /// Every call asks this object whether it must switch threads, so it must be set before any
        /// call; the constructor takes it unchecked.
        /// </summary>
        private ISynchronizeInvoke m_syncInvokeObject = null;

        /// <summary>
        /// Delegate style for invoking CallMethod
        /// </summary>
        public delegate object CallMethodDelegate(object hostClass, string methodName, Object[] methodParams);

        /// <summary>
        /// Delegate style for invoking GetCtrlProperty
        /// </summary>
        public delegate object GetCtrlPropertyDelegate(object ctrl, string propName);

        /// <summary>
        /// Delegate style for invoking SetCtrlProperty
        /// </summary>
        public delegate void SetCtrlPropertyDelegate(object ctrl, string propName, object propValue);

        /// <summary>
        /// Creates a TheadSafePropertySetter for thread-safe method calls and property access
        /// Use the constructor to pass in the form, control or contextclass
        /// </summary>
        /// <param name="syncObject">An object of the type that implements the 
        /// ISynchronizeInvoke interface, i.e. a top-level control like a form.</param>
        public ThreadSafePropertySetter(ISynchronizeInvoke syncObject)
        {
            m_syncInvokeObject = syncObject;
        }

        /// <summary>
        /// Invokes a method of hostClass with methodName and passes in methodParams. Note that
        /// methodParams can be null and you can pass in multiple parameters. A TargetParameterCountException
        /// exception will be thrown if there are not as many object instances in methodParams as
        /// the methodInfo expects
        /// </summary>
        /// <param name="methodName">Name of the method that we're invoking</param>
        /// <param name="hostClass">Object (class) that implements method we're invoking</param>
        /// <param name="methodParams">Parameters of the method can can have 0..n parameters</param>
        /// <returns>Whatever content is returned by the method</returns>
        public object CallMethod(object hostClass, string methodName, Object[] methodParams)
        {
            // Off the owning thread, the same method is queued through Invoke and runs again where
            // InvokeRequired is false; Invoke waits and passes back the return value.
            if (m_syncInvokeObject.InvokeRequired)
            {
                CallMethodDelegate invoker = new CallMethodDelegate(CallMethod);
                return m_syncInvokeObject.Invoke(invoker, new object[] { hostClass, methodName, methodParams });
            }
            // GetMethod by name finds public methods only and throws AmbiguousMatchException for
            // overloaded names; an unknown name returns null without any call.
            MethodInfo method = hostClass.GetType().GetMethod(methodName);
            object ret = null;
            if (method != null)
            {
                // Exceptions from the called method arrive wrapped in TargetInvocationException.
                ret = method.Invoke(hostClass, methodParams);
            }
            return ret;
        }

        /// <summary>
        /// Retrieves an object property in a thread-safe way
        /// </summary>
        /// <param name="ctrl">Control that has the object property</param>
        /// <param name="propName">Property name</param>
        /// <returns>The value of the property for the implementing object</returns>
        public object GetCtrlProperty(object ctrl, string propName)
        {
            object ret = null;
            if (m_syncInvokeObject.InvokeRequired)
            {
                GetCtrlPropertyDelegate getter = new GetCtrlPropertyDelegate(GetCtrlProperty);
                return m_syncInvokeObject.Invoke(getter, new object[] { ctrl, propName });
            }
            // An unknown or non-public property yields null, the same as a property whose value is
            // null.
            PropertyInfo objProp = ctrl.GetType().GetProperty(propName);
            if (objProp != null)
            {
                ret = objProp.GetValue(ctrl, null);
            }
            return ret;
        }

        /// <summary>
        /// Sets an object property in a thread-safe way
        /// </summary>
        /// <param name="ctrl">Control that has the object property</param>
        /// <param name="propName">Property name</param>
        /// <param name="propValue">The new property value for the control</param>
        public void SetCtrlProperty<templ>(object ctrl, string propName, templ propValue)
        {
            // The type argument only shapes the signature; the value is passed on as object.
            SetObjectProperty(ctrl, propName, propValue);
        }

        /// <summary>
        /// Sets an object property in a thread-safe way
        /// </summary>
        /// <param name="obj">Class instance or control that has the object property</param>
        /// <param name="propName">Property name</param>
        /// <param name="propValue">The new property value for the class or Control</param>
        public void SetObjectProperty(object obj, string propName, object propValue)
        {
            if (m_syncInvokeObject.InvokeRequired)
            {
                // The call goes through SetCtrlProperty<object>, which comes straight back here on
                // the owning thread; Invoke blocks until the value is set.
                m_syncInvokeObject.Invoke(new SetCtrlPropertyDelegate(SetCtrlProperty<object>), new object[] { obj, propName, propValue });
            }
            else
            {
                PropertyInfo objProp = obj.GetType().GetProperty(propName);
                // A property name that is not found is ignored without error.
                if (objProp != null)
                {
                    if (propValue == null)
                        objProp.SetValue(obj, null, null);
                    else
                        objProp.SetValue(obj, propValue, null);
                }
            }
        }
    }
}
