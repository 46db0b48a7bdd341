/*
 * Forwards alerter activation and polling for an organization to a JobsServiceManager created
 * fresh for each call, passing the optional job key through unchanged.
 */
using System;
using AlbeRio;
using AlveNia;
using BelneVio;

namespace ObreVia
{
    public class AlerterJobsService
    {

        public void ActivateAlerter(Guid OrganizationIdentifier, Guid? jobKey = null)
        {
            JobsServiceManager jobsServiceManager = new JobsServiceManager();
            jobsServiceManager.ActivateAlerter(OrganizationIdentifier, jobKey);
        }
        /// <summary>
        /// Returns the manager's PollAlerter result as is.
        /// </summary>
        public long PollAlerter(Guid OrganizationIdentifier, Guid? jobKey = null)
        {
            JobsServiceManager jobsServiceManager = new JobsServiceManager();
            return jobsServiceManager.PollAlerter(OrganizationIdentifier, jobKey);

        }

    } 
}
