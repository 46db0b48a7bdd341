/*
 * Thin front for an organization's alerter job, passing each call to JobsServiceData. One call
 * activates the job and another polls it, keeping only the Id of the job record that comes back. A
 * new JobsServiceData is built per call, so no state is held between calls.
 */
using ClosedXML.Excel;
using System;
using BelneVio;
using TopContractsBLBase;
using AlveNia;
using AlveNia.Models;
using AlveNia.Repository;
using CyleFen;
using TopContractsStorage;
using AlbeRio.Service;

namespace AlbeRio
{
    public class JobsServiceManager
    {
        public void ActivateAlerter(Guid OrganizationIdentifier, Guid? jobKey = null)
        {
            JobsServiceData jobsServiceData = new JobsServiceData();
            jobsServiceData.ActivateAlerter(OrganizationIdentifier, jobKey);
        }

        public long PollAlerter(Guid OrganizationIdentifier, Guid? jobKey = null)
        {
            JobsServiceData jobsServiceData = new JobsServiceData();
            var jobInfo = jobsServiceData.PollAlerter(OrganizationIdentifier, jobKey);
            if (jobInfo == null)
            {
                // -1 means the poll found no job, so callers must check for it before using the
                // value as an Id.
                return -1;
            }

            return jobInfo.Id;
        }
    }
}
