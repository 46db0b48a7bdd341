/*
 * Runs after session state is acquired on each request. It makes sure the session holds an
 * InfoPipe and sets the thread's culture from it. When the app is web-hosted, only authenticated
 * requests are handled: the culture comes from the session user, falls back to the InfoPipe
 * default, and falls back to en-US when blank. Otherwise the module retries up to 20 times, 50 ms
 * apart. On each try it creates and stores an InfoPipe when none exists or its Identity is empty,
 * then copies that InfoPipe's CultureInfo onto the thread. If every attempt fails, the request
 * continues without the culture being set.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using System.Threading;
using System.Globalization;
using System.Web.UI;
using AlveNia;
using AlveNia.SystemTables;
using AlbeRio;
using DaltaLor.ViewModels;
using BelneVio.Diagnostics;
using TopContractsBLBase;

namespace DaltaLor.Infrastructure
{
    public class MyHttpModule : IHttpModule
    {
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// context_AcquireRequestState
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void context_AcquireRequestState(object sender, EventArgs e)
        {
            // Only MvcApplication senders are handled; for any other application type the cast
            // gives null and nothing happens.
            MvcApplication app = sender as MvcApplication;
            bool initInfoPipe = false;
            if (app != null)
            {
                HttpContext context = app.Context;
                if (context == null)
                {
                    return;
                }

                // Requests with no handler, or without session state, return early because there
                // is no session to read or fill.
                if (context.CurrentHandler == null)
                {
                    return;
                }
                HttpSessionState session = context.Session;
                if (session == null)
                {
                    return;
                }
                // In the web-hosted branch, unauthenticated requests skip all of the work below
                // and keep the thread's current culture.
                if (ViewModels.Login.IsWebHosted())
                {
                    Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "Starting app as web-hosted");
                    string cltIdent = "en-US";

                    // For authenticated requests, the InfoPipe is either read from the session or
                    // created by InitInfoPipe, and its culture is applied.
                    if (app.User.Identity.IsAuthenticated)
                    {
                        if (session["InfoPipe"] != null)
                        {
                            InfoPipe ip = ((InfoPipe)session["InfoPipe"]);
                            if (ip.User != null)
                            {
                                Logger.WriteGeneralVerbose( "MyHttpModule-context_AcquireRequestState", "InfoPipe found in session with a user having culture={0}", ip.User.DefaultCultureIdentifier);
                                cltIdent = ip.User.DefaultCultureIdentifier;
                            }
                            else
                            {
                                Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "InfoPipe found in session without a user, using app default culture of {0}", ip.CultureIdentifier);
                                cltIdent = ip.CultureIdentifier;
                            }
                            // Blank or null identifiers become "en-US", and others are trimmed, so
                            // " fr-FR " becomes "fr-FR". An unknown name makes GetCultureInfo
                            // throw, and nothing in this branch catches it.
                            cltIdent = string.IsNullOrWhiteSpace(cltIdent) ? "en-US" : cltIdent.Trim();
                            var cultInfo = System.Globalization.CultureInfo.GetCultureInfo(cltIdent);
                            Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "Setting culture from {0} to {1}", Thread.CurrentThread.CurrentUICulture.Name, cultInfo.Name);
                            Thread.CurrentThread.CurrentUICulture = cultInfo;
                            // Both cultures are set, so resource lookup and number/date formatting
                            // on this request use the same culture.
                            Thread.CurrentThread.CurrentCulture = cultInfo;
                        }
                        else
                        {
                            //create infopipe and store -- note still needs to be set in cache on first call
                            DaltaLor.ViewModels.Login.InitInfoPipe();

                            //init data --> validates cache (not user related stuff)
                            ApplicationCachedData.initData();

                            //fetch infopipe, set current thread culture
                            InfoPipe ip = ((InfoPipe)session["InfoPipe"]);
                            if (ip.User != null)
                            {
                                Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "InfoPipe was not found in session so it was created with a user having culture={0}", ip.User.DefaultCultureIdentifier);
                                cltIdent = ip.User.DefaultCultureIdentifier;
                            }
                            else
                            {
                                Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "InfoPipe was not found in session so it was created but without a user so taking app default culture of={0}", ip.CultureIdentifier);
                                cltIdent = ip.CultureIdentifier;
                            }
                            cltIdent = string.IsNullOrWhiteSpace(cltIdent) ? "en-US" : cltIdent.Trim();
                            var cultInfo = System.Globalization.CultureInfo.GetCultureInfo(cltIdent);
                            Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "Setting culture from {0} to {1}", Thread.CurrentThread.CurrentUICulture.Name, cultInfo.Name);
                            Thread.CurrentThread.CurrentUICulture = cultInfo;
                            Thread.CurrentThread.CurrentCulture = cultInfo;
                        }
                    }
                    return;
                }
                // The retry loop runs at most 20 times; with a 50 ms sleep after each failure,
                // that adds roughly one second of delay before giving up.
                int retries = 0;
                bool success = false;
                while (!success && retries < 20)
                {
                    try
                    {
                        // Set optimistically at the start of each attempt. Only the catch block
                        // resets it to false, and that is what drives another iteration.
                        success = true;
                        initInfoPipe = false;

                        //check if we have a session with which to get infopipe
                        if (session["InfoPipe"] == null)
                            initInfoPipe = true;

                        //check if the infopipe identity is empty -- occurs when the app-pool recycles (between members of front-end farm)
                        else
                        {
                            Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "InfoPipe found in Session, checking its Identity");
                            // An InfoPipe with an empty Identity is treated the same as a missing
                            // one and is replaced.
                            initInfoPipe = string.IsNullOrEmpty(((InfoPipe)session["InfoPipe"]).Identity);
                        }
                        //if we don't have a session, or identity is empty, this is a new system-login, push the info pipe back into the session
                        if (initInfoPipe)
                        {
                            Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "InfoPipe was found in Session, or its identity was empty: initializing InfoPipe, placing it in session and initializing cache");
                            // The new InfoPipe is built from the current HttpContext and stored in
                            // the session before ApplicationCachedData.initData runs.
                            InfoPipe infoPipe = new InfoPipe(context, false);
                            session.Add("InfoPipe", infoPipe);
                            ApplicationCachedData.initData();
                        }

                        //set the locale after everything else is done, since the name/id is available from infopipe
                        if (session["InfoPipe"] != null)
                        {
                            if (((InfoPipe)session["InfoPipe"]).CultureInfo != null)
                            {
                                Logger.WriteGeneralVerbose("MyHttpModule-context_AcquireRequestState", "Setting thread culture from {0} to {1}", Thread.CurrentThread.CurrentUICulture.Name, ((InfoPipe)session["InfoPipe"]).CultureInfo.Name);
                                Thread.CurrentThread.CurrentUICulture = ((InfoPipe)session["InfoPipe"]).CultureInfo;
                                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                            }
                            // Leaving the loop once the session holds an InfoPipe ends the
                            // retries, whether or not that InfoPipe had a CultureInfo to apply.
                            break;
                        }
                        else
                        {
                            // Throwing here sends control to the catch block, so an empty session
                            // counts as a failed attempt and is retried.
                            throw new Exception("Session InfoPipe is still empty");

                        }
                    }
                    catch (Exception exCtx)
                    {
                        // Each failure is logged with the attempt number, e.g. "attempt #3" on the
                        // third failure.
                        success = false;
                        System.Threading.Thread.Sleep(50);
                        retries++;
                        Logger.WriteGeneralWarning( "MyHttpModule-context_AcquireRequestState", "context_AcquireRequestState failed (User Identity {0}, attempt #{1}): {2}", context.User.Identity.Name, retries, Logger.GetErrorsText(exCtx));
                    }

                }
            }
        }


        #region Implementation of IHttpModule

        public void Init(System.Web.HttpApplication context)
        {
            // Subscribes to PostAcquireRequestState rather than AcquireRequestState, so
            // context.Session is already loaded when the handler runs.
            context.PostAcquireRequestState += new EventHandler(context_AcquireRequestState);
        }

        #endregion
    }
}
