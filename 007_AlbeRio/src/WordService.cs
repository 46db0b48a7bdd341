using System.Collections.Concurrent;
using System.Collections.Generic;

namespace AlbeRio
{
    /// <summary>
    /// A command waiting for the Word add-in: what to do, on which bookmark, with which content.
    /// </summary>
    public class CommandInfo
    {
        public string Command { get; set; }
        public string BookmarkId { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// Hands commands from the web pages to the Word add-in, which polls for them. The queue
    /// lives for the process, as the service builds a new WordService for each call.
    /// </summary>
    public class WordService
    {
        private static readonly ConcurrentQueue<CommandInfo> commands = new ConcurrentQueue<CommandInfo>();

        public bool AddBookmark(string bookmarkId, string content)
        {
            if (string.IsNullOrEmpty(bookmarkId))
            {
                return false;
            }
            commands.Enqueue(new CommandInfo { Command = "AddBookmark", BookmarkId = bookmarkId, Content = content });
            return true;
        }

        /// <summary>
        /// Returns the pending commands in the order they were added and removes them.
        /// </summary>
        public CommandInfo[] PollCommands()
        {
            List<CommandInfo> pending = new List<CommandInfo>();
            CommandInfo command;
            while (commands.TryDequeue(out command))
            {
                pending.Add(command);
            }
            return pending.ToArray();
        }
    }
}
