using Snippets.Sync.SyncQueueSerialization;
using Xunit;

public class SyncChangeSerializerTests
{
    /// <summary>
    /// A queued change is read back as written (the text declares UTF-8 and is read as UTF-8).
    /// </summary>
    [Fact]
    public void AQueuedChangeIsReadBackAsWritten()
    {
        string text = SyncChangeSerializer.SerializeChanges(new FieldEditActionContainer
        {
            Edits = new[] { new FieldEditAction("LabelsKeys", new[] { "a", "ä€" }) }
        });

        var edit = ((FieldEditActionContainer)SyncChangeSerializer.DeserializeChanges(text)).Edits[0];

        Assert.Equal("LabelsKeys", edit.FieldName);
        Assert.Equal(new[] { "a", "ä€" }, edit.NewValue);
    }
}
