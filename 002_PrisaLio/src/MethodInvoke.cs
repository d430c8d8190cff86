/*
 * Calls a public parameterless method on an object by its name, which the caller passes as data.
 * An empty UserID, or a method name that converts to "", returns without a call. A missing method,
 * or one that throws, is logged as MInvoke: plus the name. The log prefers the inner exception's
 * message, because Invoke wraps exceptions raised by the called method.
 */
using System;

namespace PrisaLio
{
    public class MethodInvoke
    {
        public static void MInvoke(object obj, string UserID, object vMethodName)
        {
            try
            {
                if (UserID == "")
                {
                    return;
                }
                string methodName = "";
                Type type = obj.GetType();
                methodName = DataHandle.ToString(vMethodName, "");
                if (methodName == "")
                {
                    return;
                }
                var objMethod = type.GetMethod(methodName);
                if (objMethod == null)
                {
                    throw new Exception("method is null");
                }

                objMethod.Invoke(obj, null);
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("MInvoke:" + vMethodName + " " + (ex.InnerException ?? ex).Message);
            }
        }

    }
}
