/*
 * Collects start-up actions through the static AddInitialization and runs them once, in priority
 * order, when this component's Start fires. The queue is a static list shared by all instances.
 * Start takes the current list and installs an empty one, so actions registered while the pass
 * runs wait for a later pass. A thrown exception stops the pass and is logged with the sorted
 * queue and the failing entry marked. Disabling or destroying the component clears whatever is
 * queued.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using RC.UI;

namespace RC2
{
    public class SequenceInitializer : MonoBehaviour
    {
        public enum Priority
        {
            first = 1,
            second = 2,
            last = 3
        }

        private struct Initialization
        {
            public Priority InitPriority;
            public Action InitAction;
            public string LogMessage;
        }

        private static List< Initialization > sequence = new List< Initialization >();
        /// <summary>
        /// Orders by the enum's integer value: first (1) against last (3) gives -2, so first runs
        /// earlier.
        /// </summary>
        private static Comparison< Initialization > compare = (
            ( Initialization a, Initialization b ) => { return (int)a.InitPriority - (int)b.InitPriority; }
        );

        void OnDestroy()
        {
            sequence.Clear();
        }

        void Start()
        {
        #region Log
            Debug.Log("SequenceInitializer.Start (3924d) : Initialization");
            log();
        #endregion
            List< Initialization > temp = SequenceInitializer.sequence;
            SequenceInitializer.sequence = new List< Initialization >();
            string logMsg = "[ERROR]";
            int curIndex = -1;
        
            try
            {
                // List.Sort is not stable, so actions with equal priority have no fixed order
                // among themselves.
                temp.Sort( compare );
                // curIndex stays -1 if sorting throws, so the error log then marks no entry and
                // names "[ERROR]".
                curIndex = 0;
                for ( ; curIndex < temp.Count; curIndex++ )
                {
                    Initialization init = temp[ curIndex ];
                    logMsg = init.LogMessage;
                    if ( SplashDevMenu.isLogDebugInfo )
                        Debug.Log( "RC2 SI (7fdb9b4c) : " + init.LogMessage  );
                    init.InitAction();
                }
            #region Log
                if ( SplashDevMenu.isLogDebugInfo )
                    Debug.Log("SequenceInitializer.Start (e1b41e8) : End Initialization");
            #endregion
            }
            catch( Exception e )
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("SequenceInitializer.Start (7a3288) : Error on ").Append(logMsg).Append('\n');
                log(builder, temp, curIndex);
                builder.Append("Exception log\n------------------------------\n");
                builder.Append(e.ToString());
                builder.Append("------------------------------\n");
                Debug.LogError(builder.ToString() );
            }
        }

        void OnDisable()
        {
            sequence.Clear();
        }

        /// <summary>
        /// Call before the Start pass for the action to be included in it; the log message names
        /// the step in debug output and error reports.
        /// </summary>
        public static void AddInitialization( Priority initPriority, string logMessage, Action initAction )
        {
            Initialization init = new Initialization()
                { InitPriority = initPriority, InitAction = initAction, LogMessage = logMessage };

            sequence.Add( init );
        }

        void log()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("(97e781) SequenceInitializer.log :\n");
            builder.Append("Sequence.Count : ").Append(sequence.Count).Append('\n');
            log( builder, sequence );
            if ( SplashDevMenu.isLogDebugInfo )
                Debug.Log(builder.ToString());
        }

        /// <summary>
        /// Writes one line per entry as index, priority and message, adding " &lt;- current" to the
        /// entry at current; the default -1 marks none.
        /// </summary>
        void log( StringBuilder sb, List< Initialization > sequence, int current = -1 )
        {
            if ( sequence == null )
            {
                sb.Append("sequence is null\n");
                return;
            }
            sb.Append("Sequence.Count : ").Append(sequence.Count).Append('\n');
            for ( int i = 0; i < sequence.Count; i++ )
            {
                Initialization init = sequence[ i ];
                sb.Append(i).Append(' ').Append(init.InitPriority.ToString()).Append(' ').Append(init.LogMessage);
                if ( current == i )
                {
                    sb.Append(" <- current");
                }
                sb.Append('\n');
            }
        }
    }
}
