/*
 * Payload for a merge of one or more source labels into a single target label.
 */
using System.Collections.Generic;
using Snippets.UI.ViewModels.Domain;

internal sealed class MergeLabelsParameters
{
    public List<LabelViewModel> SourceLabels;

    public LabelViewModel TargetLabel;
}
