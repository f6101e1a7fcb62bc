/*
 * Upgrade step for version 0.6.0 that moves sync-queue entries from old keys to replacement keys.
 * Apply first joins same-named snippets, pairing each live I-prefixed key with the replacement for
 * its T-prefixed twin from the fixed table. It then scans the queue: label entries get a new
 * ObjectKey, and snippet create and edit entries get their HighlightKey rewritten inside the
 * serialized data. Last, the paired live snippets are marked deleted. All statements go to the
 * store in one ExecuteCommands call, queue updates before deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Database.SnippetsDatabase;
using Snippets.Storage.SyncQueue;
using Snippets.Sync.DataContracts;
using Snippets.Sync.SyncQueueSerialization;

public sealed class Version060Migration : IUpgrade
{
	/// <summary>
	/// Paired at the call site with an ObjectIdPair holding the replacement key and the queue row
	/// ID.
	/// </summary>
	private const string UpdateQueueItemKeySql = "UPDATE SyncQueue SET ObjectKey = $key$ WHERE ID = $queueID$";
	/// <summary>
	/// Sets NameHash to -1 along with the Deleted flag; paired with a KeyRenamePair whose first
	/// value is the key from the pairs dictionary.
	/// </summary>
	private const string DeleteSnippetSql = "UPDATE Snippets SET Deleted = 1, NameHash = -1 WHERE Key = $oldKey$";
	/// <summary>
	/// The quoted placeholder is bound as a parameter like the others, so the serialized item needs
	/// no escaping.
	/// </summary>
	private const string UpdateQueueItemSql = "UPDATE SyncQueue SET Data = '$item$' WHERE ID = $queueID$";

	/// <summary>
	/// Fixed map from old keys to replacement keys. Apply looks it up only by the T-prefixed key
	/// that the join below returns.
	/// </summary>
	private readonly Dictionary<string, string> _keyReplacements = new Dictionary<string, string>
	{
		#region Authoring

		{"I_2012-06-18_14-07-52", "I_632fb79f-4f9d-4459-9e69-5255ddf43013"},
		{"I_2012-07-02_12-19-44", "I_1c7b32c8-4c8f-4f17-af63-f3622ab3270a"},
		{"P_3db45483-0ee1-9598-11f5-77f6924c06a4_2012-06-06_21-29-09", "P_95c8db69-39c6-4c88-9565-aa3311ef12bf"},
		{"P_580ba8ef-d0e5-17c0-2426-6cf852520b93_2012-07-20_19-26-27", "P_aebda50b-515c-418f-833e-856514a54031"},
		{"P_580ba8ef-d0e5-17c0-2426-6cf852520b93_2012-07-21_18-45-35", "P_4ab97171-4c93-4c94-8607-f889ad62e2ac"},
		{"P_580ba8ef-d0e5-17c0-2426-6cf852520b93_2012-08-20_08-47-36", "P_c76d66b0-7e04-4cfb-96aa-2026c224d793"},
		{"P_580ba8ef-d0e5-17c0-2426-6cf852520b93_2012-08-20_10-03-16", "P_f2ca9f89-29fb-4798-9b1b-d61c061798b0"},
		{"P_580ba8ef-d0e5-17c0-2426-6cf852520b93_2012-08-20_10-27-03", "P_5392ea7c-e7e0-4540-8a8a-b40c3c9256c8"},
		{"P_b3c36774-85bb-6a10-3110-3621ac7c52f0_2012-06-11_19-53-01", "P_06c72b7b-1d8a-4cc1-97ea-fc8003c7c5ee"},
		{"P_d641f1dd-c367-4869-0d84-5b07b2d791a4_2012-07-27_11-59-20", "P_f70b2441-1ff4-4b2d-88a0-495a9ab4a8aa"},
		{"P_d641f1dd-c367-4869-0d84-5b07b2d791a4_2012-08-01_10-38-22", "P_dd88c062-2b6d-4b83-be0b-249b1415c6c6"},
		{"S_2012-07-26_08-37-27", "S_a975b13d-1473-457c-9168-cef4f978147a"},
		{"H_0072", "M_6aa424da-e18c-4ba9-b8a4-532c9e144c58"},
		{"T_f7ef6b71-d8ec-405f-952b-56ceda4a91b2", "T_cd9260ad-f3f3-4264-9438-bedb3a137ee0"},
		{"T_638de064-e42e-473f-8c60-1e41aec2fc36", "T_59ddfacd-91b0-45fa-98d8-de6ffe90be20"},
		{"SB_2012-07-31_06-19-59", "SB_e4b19679-c1cf-44dd-b5c3-0a43c07ef244"},
		{"SB_2012-07-31_06-16-46", "SB_4b07c66a-2654-433f-bb56-626586e1f721"},
		{"SB_2012-07-31_06-22-44", "SB_6b9c1926-3d84-4aeb-8ab0-f18f81267e7c"},
		{"SB_2012-07-31_06-21-06", "SB_2440d97b-1a34-454e-9076-8785e7ce1eee"},

		#endregion

		#region Dev

		{"I_2012-02-10_22-08-06", "I_678e575f-ce2f-47fe-8e21-53b7f547adfe"},
		{"I_2012-02-12_20-34-25", "I_8956ed3d-865a-44b3-9f3d-a6d2e3353558"},
		{"I_2012-02-12_21-05-42", "I_99d3028c-dd04-4ea5-9353-1d0aa7c3c291"},
		{"I_2012-02-12_21-35-30", "I_f430dd47-1236-474a-b18d-bea114dbb3ee"},
		{"I_2012-02-21_20-40-54", "I_8ef138a9-4c61-4c63-a8c9-66e2c7cfd795"},
		{"I_2012-02-22_22-34-00", "I_0a4af4ce-6057-4dfe-a767-a5f06d495e48"},
		{"I_2012-02-26_16-22-28", "I_bf0d90d9-bb50-4396-bc5b-bcc2bf839ac6"},
		{"I_2012-02-28_10-27-56", "I_365c0895-9291-4999-8662-71cfc97c65e9"},
		{"I_2012-03-04_09-23-59", "I_2cc84f9d-3da8-44cc-ae44-9ecc70c0e591"},
		{"I_2012-03-18_07-37-47", "I_90f7e9e2-b82f-4e69-9dff-1a912ec655e8"},
		{"I_2012-03-23_17-37-36", "I_4765fb48-eabc-48dc-a512-38d2b842f054"},
		{"I_2012-04-11_20-17-20", "I_5c74fde9-2b45-40ad-a44b-8b4e3d2bbeed"},
		{"I_2012-04-23_16-27-07", "I_6e3a1f4f-e2d3-4aa5-9b4c-57cc39d30b59"},
		{"I_2012-05-24_15-57-16", "I_4116ad0f-d83b-4efb-9519-c39fc91ae348"},
		{"I_2012-05-27_11-21-05", "I_083d031f-e90c-463d-ad5a-763b7a8b5249"},
		{"I_2012-06-11_19-53-01", "I_7c5b1e76-2cc9-4633-8d42-f24c0472dd3b"},
		{"I_2012-06-27_19-30-09", "I_d1cb0b4c-a1d0-4f41-a413-6dc381405483"},
		{"I_2012-07-18_19-28-10", "I_17344cc1-0f07-46b0-bd61-9ce8e438d436"},
		{"I_2012-07-27_11-59-20", "I_35a7570d-1296-423b-9fc4-7043c2a78d99"},
		{"I_2012-07-31_12-55-51", "I_052d7602-b96d-401b-9d0e-951df01198c8"},
		{"I_2012-08-01_17-08-33", "I_06c8da9c-d647-4ed7-8d73-b3e8367e2279"},
		{"P_03d7e145-4c04-1ea7-7b3b-c47bb165fbca_2012-09-15_09-40-53", "P_bc2ca538-e668-40b8-8ea7-1662ab2e1526"},
		{"P_ddd63060-db9a-e022-6126-a6f51aa0121f_2012-07-26_09-20-48", "P_e20be67f-c624-4e1b-ac61-cc32bc61acac"},
		{"S_2012-06-06_22-46-42", "S_f37a7d94-2aff-4ac2-a05d-fcde57e80864"},
		{"S_2012-06-23_20-45-36", "S_6e516cfb-d398-4af8-9ec9-90bbffbe3ec9"},
		{"S_2012-06-30_19-57-23", "S_f17239a6-fec7-4a5d-a985-7c432e3dc5b2"},
		{"S_2012-07-02_12-19-44", "S_0864b6fb-bbc3-4fb7-8f41-06fa246533c2"},
		{"T_ba3e2b51-e756-44a4-90e8-75548c1570c9", "T_e9e7bf76-bf1e-4e6c-b70b-b05ec658c384"},
		{"SB_2012-08-28_15-19-18", "SB_83dd58c6-10d3-43bf-9aea-52a93f6e4a8f"},

		#endregion

		#region General

		{"I_2012-07-06_16-33-41", "I_75de92b8-2719-4b02-b579-4beb94da980c"},
		{"I_2012-07-06_16-53-02", "I_a24e5f10-36ed-4d0f-ae26-fd30d6722b9c"},
		{"I_2012-08-15_14-42-23", "I_35603707-08fe-4157-8cfd-52be9f09ef7d"},
		{"I_2012-08-15_14-40-47", "I_3ffebb43-625b-45cf-8c98-33e6f1708d0e"},
		{"T_eefc73f3-53fd-4e10-85ff-3b7556182db6", "T_2f1d80ae-cb13-4c2c-83fe-fae89662fa04"},
		{"T_c5c8950c-5392-4651-8209-94bdbd2f0c56", "T_b6e2afec-375f-4c28-8a8c-903fa6e811ac"},
		{"SH_77ea7e29-d3b5-42b5-abd9-e5881b84b3e8", "SH_6180be0d-3eee-4e15-b9bc-8ec4c3ecf428"},
		{"SH_4cb5c731-f772-458f-93fc-d305ca98e20f", "SH_2e6ece5d-7555-4d3b-b271-d53e5bd65649"},

		#endregion
	};

	public Version060Migration()
	{
		
	}

	/// <summary>
	/// AppUpdater runs this step only when 0.6.0 is above the stored data version and not above the
	/// program version.
	/// </summary>
	public Version Version
	{
		get { return new Version(0, 6, 0); }
	}

	public void Apply()
	{
		var db = ServiceLocator.Resolve<IDataStore>();

		var pairs = new Dictionary<string, string>();
		// The code reads pair.Key as the live I-prefixed key and pair.Value as its same-named
		// T-prefixed counterpart.
		foreach (var pair in db.QueryCommand<KeyValuePair<string, string>>(
			"SELECT s1.Key as NewKey, s2.Key as OldKey FROM Snippets as s1 JOIN Snippets as s2 ON s2.Name = s1.Name WHERE s1.Deleted = 0 AND s1.Key LIKE 'I%' AND s2.Key LIKE 'T%'"))
		{
			// Rows whose T-prefixed key is not in the table are dropped. If the same I-prefixed
			// key comes back twice, the indexer keeps the later row. Example: a row (I_a, T_b)
			// with T_b in the table gives pairs[I_a] = the replacement for T_b.
			if (_keyReplacements.ContainsKey(pair.Value))
				pairs[pair.Key] = _keyReplacements[pair.Value];
		}

		// The queue is read once, so each entry is checked against the same pairs map.
		var queueItems = db.QueryCommand<SyncQueueItem>(UpdateCommands.GetAllSyncQueueItems).ToList();

		var actionsToUpdate = new List<ApiCall>();
		foreach (var item in queueItems)
		{
			// One entry can match more than one of these checks; each match adds its own
			// statement.
			if (item.ObjectType == ItemKind.Label && pairs.ContainsKey(item.ObjectKey))
			{
				actionsToUpdate.Add(new ApiCall(UpdateQueueItemKeySql,
				                                new ObjectIdPair<string, long>(pairs[item.ObjectKey], item.ID)));
			}

			if (item.ObjectType == ItemKind.Snippet && item.Action == QueueOperation.Create)
			{
				// Data that is not a SnippetContract becomes null and the entry is skipped.
				var addContract = SyncChangeSerializer.DeserializeChanges(item.Data) as SnippetContract;
				if (addContract != null && pairs.ContainsKey(addContract.HighlightKey))
				{
					addContract.HighlightKey = pairs[addContract.HighlightKey];
					actionsToUpdate.Add(
						new ApiCall(UpdateQueueItemSql,
						            new DataIdPair<string, long>(SyncChangeSerializer.SerializeChanges(addContract), item.ID)));
				}
			}

			if (item.ObjectType == ItemKind.Snippet && item.Action == QueueOperation.Edit)
			{
				var editContract = SyncChangeSerializer.DeserializeChanges(item.Data) as FieldEditActionContainer;
				if (editContract != null && editContract.Edits != null)
				{
					// The entry is serialized again only if at least one HighlightKey edit was
					// remapped, so unaffected edit entries get no statement.
					var need2Edit = false;
					foreach (var fieldEditAction in editContract.Edits)
					{
						var newValue = fieldEditAction.NewValue as string;
						if (fieldEditAction.FieldName == "HighlightKey" && newValue != null && pairs.ContainsKey(newValue))
						{
							fieldEditAction.NewValue = pairs[newValue];
							need2Edit = true;
						}
					}

					if (need2Edit)
						actionsToUpdate.Add(
							new ApiCall(UpdateQueueItemSql,
							            new DataIdPair<string, long>(SyncChangeSerializer.SerializeChanges(editContract), item.ID)));
				}
			}
		}

		// Each pair marks the snippet with the live I-prefixed key as deleted.
		foreach (var pair in pairs)
		{
			var oldKey = pair.Key;
			var newKey = pair.Value;
			actionsToUpdate.Add(new ApiCall(DeleteSnippetSql, new KeyRenamePair<string, string>(oldKey, newKey)));
		}

		// One call carries every statement; with no pairs and no matching queue entries the array
		// is empty.
		db.ExecuteCommands(actionsToUpdate.ToArray());
	}
}
