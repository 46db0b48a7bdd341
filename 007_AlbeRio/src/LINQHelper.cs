/*
 * Extension method that runs every given action on every item of a sequence, in order, changing
 * the items in place instead of building a new sequence.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Collections;
using AlveNia.Repository;
using ClosedXML.Excel;
using BelneVio;
using AlveNia;
using System.Runtime.Serialization.Formatters.Binary;
using AlbeRio.Service;
using AlveNia.Models;
using CyleFen;
using Newtonsoft.Json.Linq;

namespace AlbeRio
{
    internal static class LINQHelper
    {
        /// <summary>
        /// All actions run on the first item before the next item is reached. With an empty action
        /// array nothing changes, and a null source or null array throws before any item is read.
        /// </summary>
        public static void Update<T>(this IEnumerable<T> source, params Action<T>[] updates)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (updates == null)
                throw new ArgumentNullException("updates");

            foreach (T item in source)
            {
                //Params
                foreach (Action<T> update in updates)
                {
                    update(item);
                }

            }
        }
    }
}
