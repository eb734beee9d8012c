using System.Collections.Generic;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;

namespace DTCOTimer.Core.DTCOSmartlinkLib
{
    /// <summary>
    /// The process-wide queue of commands waiting to be sent; safe to use from several threads.
    /// </summary>
    public class SmartLinkCmdQueue
    {
        private static readonly SmartLinkCmdQueue _instance = new SmartLinkCmdQueue();
        private readonly LinkedList<SLCmdBase> _commands = new LinkedList<SLCmdBase>();

        public static SmartLinkCmdQueue Instance => _instance;

        public int Count
        {
            get { lock (_commands) { return _commands.Count; } }
        }

        public void Clear()
        {
            lock (_commands) { _commands.Clear(); }
        }

        /// <summary>
        /// Adds the command at the end.
        /// </summary>
        public void Push(SLCmdBase cmd)
        {
            lock (_commands) { _commands.AddLast(cmd); }
        }

        /// <summary>
        /// Puts the command at the front, so it is sent next.
        /// </summary>
        public void Insert(SLCmdBase cmd)
        {
            lock (_commands) { _commands.AddFirst(cmd); }
        }

        /// <summary>
        /// Takes the first command, or null when the queue is empty.
        /// </summary>
        public SLCmdBase Pull()
        {
            lock (_commands)
            {
                if (_commands.Count == 0)
                {
                    return null;
                }

                var cmd = _commands.First.Value;
                _commands.RemoveFirst();
                return cmd;
            }
        }
    }
}
