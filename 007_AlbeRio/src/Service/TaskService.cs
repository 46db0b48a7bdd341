/*
 * Registers background work under a new Guid, attaches a thread to it and starts that thread, then
 * removes the entry when the work finishes or is cancelled. TaskModel holds the progress, error
 * and output-file details that callers read while the thread runs. StartNew must come before
 * StartThread, because Get returns null for an unknown ID and the later calls then throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace AlbeRio.Service
{
    /// <summary>
    /// Tracks background threads in one static list shared by all instances; the list is
    /// locked within this class.
    /// </summary>
    public class TaskService
    {
        static TaskService()
        {
        }
        
        private static readonly object _Lock = new object();
        
        private static List<TaskModel> _List;
        public static List<TaskModel> List
        {
            get
            {
                if(_List ==null)
                    _List = new List<TaskModel>();
                return _List;
            }
        }

        public Guid StartNew()
        {
            Guid id = Guid.NewGuid();
            lock (_Lock) { List.Add(new TaskModel(id)); }
            return id;
        }
        public TaskModel Get(Guid ID)
        {
            lock (_Lock) { return List.FirstOrDefault(x => x.ID == ID); }
        }
        public void StartThread(Guid ID, Thread task)
        {
            // The thread is attached before it starts so that IsRunning and the cancel methods can
            // reach it.
            Get(ID).Task = task;
            task.Start();
        }

        public void FinishTask(Guid ID)
        {
            // Get takes the same lock again, which works because Monitor locks are reentrant for
            // the thread that holds them.
            lock (_Lock) { List.Remove(Get(ID)); }
        }
        public void CancelClearAll()
        {
            lock (_Lock)
            {
            foreach (var item in List)
            {
                // Every listed entry needs an attached thread here, because each one is aborted.
                item.Task.Abort();
            }
            List.Clear();
            }
        }
        public void CancelRemove(Guid ID)
        {
            Get(ID).Task.Abort();
            FinishTask(ID);
        }
    }

    public class TaskModel
    {
        public string Error { get; set; }
        
        public DateTime Started { get; set; }
        public TaskModel(Guid id)
        {
            ID = id;
            // Started records local time when the record is created.
            Started = DateTime.Now;
        }
        public Guid ID { get; set; }
        public int TotalStep { get; set; }
        public int DoneStep { get; set; }
        internal Thread Task { get; set; }
        public bool IsSentMail { get; set; }
        public string FileName { get; set; }
        public string FullFileLink { get; set; }
        public bool IsRunning
        {
            get
            {
                // Reads the attached thread, so StartThread must have run first.
                return Task.IsAlive;
            }
        }
        public bool IsSuccess { get; set; }
        public void AddError(string error)
        {
            // Recording an error also marks the task as failed.
            IsSuccess = false;
            Error = error;
        }
    }
}
