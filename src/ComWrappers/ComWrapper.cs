using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Ralnetra.Diffex.ComWrappers
{
    /// <summary>
    /// A transparent proxy that forwards every call to a COM object and wraps each interface it
    /// hands out, so that every COM object obtained through it is released when the wrapper is
    /// collected.
    /// </summary>
    public class ComWrapper : RealProxy
    {
        private object target;

        private ComWrapper(object target, Type interfaceType)
            : base(interfaceType)
        {
            this.target = target;
        }

        /// <summary>
        /// Returns a proxy that implements interfaceType and forwards each call to target.
        /// </summary>
        public static object Wrap(object target, Type interfaceType)
        {
            return new ComWrapper(target, interfaceType).GetTransparentProxy();
        }

        private static object unwrap(object value)
        {
            if (value != null && RemotingServices.IsTransparentProxy(value))
            {
                ComWrapper wrapper = RemotingServices.GetRealProxy(value) as ComWrapper;
                if (wrapper != null)
                {
                    return wrapper.target;
                }
            }
            return value;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            MethodInfo method = (MethodInfo)call.MethodBase;
            object[] args = new object[call.ArgCount];
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = unwrap(call.GetArg(i));
            }
            object result;
            try
            {
                result = method.Invoke(this.target, args);
            }
            catch (TargetInvocationException e)
            {
                // The target's own exception reaches the caller, so its type can be told apart.
                return new ReturnMessage(e.InnerException, call);
            }
            if (result != null && method.ReturnType.IsInterface)
            {
                result = Wrap(result, method.ReturnType);
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        ~ComWrapper()
        {
            if (this.target != null && Marshal.IsComObject(this.target))
            {
                Marshal.ReleaseComObject(this.target);
            }
        }
    }
}
