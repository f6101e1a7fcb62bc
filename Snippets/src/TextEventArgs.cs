using System;

///
/// A class carrying a text value with an event.
///
internal sealed class TextEventArgs : EventArgs {

    //
    // Fields 
    //

    #region _text
    private string _text;

    #endregion



    
    //
    // Constructors 
    //
    #region CONSTRUCTORS

    public TextEventArgs() {
    }

    #endregion



    
    //
    // Methods 
    //
    public string GetText() {
        // Returns null until SetText is called, because the parameterless constructor sets
        // nothing.
        return this._text;
    }

    public void SetText(string value) {
        this._text = value;
    }

}
