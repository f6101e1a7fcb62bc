/*
 * Pairs a key with a display name and an indent of one arrow per depth level, for example "→→" for
 * depth 2. ToString returns only the name.
 */
namespace Snippets.UI.ViewModels {
public class AssistantSelectionItem {
  public AssistantSelectionItem(string key, string name, int depth) {
    Key    = key;
    Name   = name;
    Indent = new string('→', depth);
  }

  public string Key { get; set; }

  public string Name { get; set; }

  public string Indent { get; set; }

  public override string ToString() {
    return Name;
  }
}
}
