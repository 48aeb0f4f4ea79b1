/*
 * Describes one control variable of a node: it starts empty or is copied from a GapVar or IOVar,
 * and EVarType records its kind. Only VarValue raises change notifications, and only when the new
 * value differs; the other properties change silently.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace nVe.DataServices;

// REFACTOR: We can use source generation instead of OP
public class ControlVar : ObservableObject
{
    public EnControlVar EVarType { get; set; } = EnControlVar.NOT_SET;
    public int          Index    { get; set; } = -1;
    public string       VarName  { get; set; } = "";

    public string VarType { get; set; } = "";
    // LoadX returns the comment as VarComent
    public string Comment     { get; set; } = "";
    public string Description { get; set; } = "";
    public string Extra       { get; set; } = "";

    private string _varValue = string.Empty;

    public ControlVar() { }

    public ControlVar(GapVar gvar)
    {
        // A null source leaves every property at its default, so EVarType stays NOT_SET and Index
        // stays -1.
        if (gvar is null) return;
        NodeID   = gvar.NodeID;
        Index    = gvar.Index;
        VarName  = gvar.VarName;
        VarType  = gvar.VarType;
        // Sets the backing field directly, so construction raises no change notification.
        _varValue = gvar.VarValue;
        EVarType = EnControlVar.GAP;
    }

    public ControlVar(IOVar iovar, EnControlVar type)
    {
        if (iovar is null) return;
        NodeID   = iovar.NodeID;
        Index    = iovar.Index;
        VarName  = iovar.VarName;
        VarType  = iovar.VarType;
        _varValue = iovar.VarValue;
        // Unlike the GapVar constructor, which always sets GAP, this one takes the kind from the
        // caller.
        EVarType = type;
    }

    public uint   NodeID     { get; set; }
    public bool   IsTunable  { get; set; }
    public bool   IsLogging  { get; set; }
    public string IsTunableString => IsTunable ? "*" : ""; // Hide the asterisk if not tunable

    public string VarValue
    {
        get { return _varValue; }
        set
        {
            if (_varValue == value)
                return;

            _varValue = value;

            OnPropertyChanged();
        }
    }

    public virtual bool GetTunableFlag()
    {
        return false;
    }
}
