/*
 * Declares the ASP.NET application and session event handlers, all with empty bodies, so
 * application start, each request, authentication, unhandled errors, and session start and end run
 * no custom code here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace LANNETRA.Web
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {

        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {
            // 在出现未处理的错误时运行的代码
        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
    }
}
