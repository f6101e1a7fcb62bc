/*
 * One queued sync change: which object by key and kind, what operation, when, and a Data string.
 * Kind and operation are stored as ints in the _Int properties with typed enum views, and the time
 * in UTC with a local view.
 */
using System;

namespace Snippets.Storage.SyncQueue
{
    class SyncQueueItem
    {
        public int ObjectType_Int { get; set; }
        public int Action_Int { get; set; }
        public DateTime Timestamp_Utc { get; set; }

        public long ID { get; set; }

        public SyncQueueItem() { }

        public SyncQueueItem(
            string objectKey, ItemKind objectType, QueueOperation action, string data
        )
        {
            // Stamps the current local time, which the Timestamp setter stores as UTC; ID is left
            // at 0.
            Timestamp = DateTime.Now;
            ObjectKey = objectKey;
            ObjectType = objectType;
            Action = action;
            Data = data;
        }

        public DateTime Timestamp
        {
            get
            {
                return DateTimeUtils.ToLocalTimeGuaranteed(Timestamp_Utc);
            }
            set
            {
                Timestamp_Utc = DateTimeUtils.ToUtcTimeGuaranteed(value);
            }
        }


        public string ObjectKey { get; set; }
    
        public ItemKind ObjectType
        {
            get
            {
                // The cast does no check, so a stored int with no matching member comes back as
                // that raw number.
                return (ItemKind)ObjectType_Int;
            }
            set
            {
                ObjectType_Int = (int)value;
            }
        }

        public QueueOperation Action
        {
            get
            {
                return (QueueOperation)Action_Int;
            }
            set
            {
                Action_Int = (int)value;
            }
        }
        
        public string Data { get; set; }
    }
}
