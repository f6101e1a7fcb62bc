/// <summary>
/// What a sync queue item (SyncQueue.Action_Int) or a server change set ("action") does. The
/// numbers are not given anywhere; plain numbering. The queue writers and the queue worker name
/// the same operations differently: Upsert = Add = Create, FieldEdit = UpdateFields = Edit,
/// Delete = DeleteEntirely.
/// </summary>
public enum QueueOperation
{
	Upsert = 0,
	Add = Upsert,
	Create = Upsert,
	FieldEdit = 1,
	UpdateFields = FieldEdit,
	Edit = FieldEdit,
	Delete = 2,
	DeleteEntirely = Delete,
	Link = 3
}
