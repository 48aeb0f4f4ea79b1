using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VWF.AT
{
    /// <summary>
    /// A step list as it was after one edit.
    /// </summary>
    public class AtUndoRedoNode
    {
        public ObservableCollection<global::AT.ATStep> TestSteps { get; set; }
        public bool DirtyFile { get; set; }
        public ObservableCollection<global::AT.ATStep> SelectedVarList { get; set; }
        public int SelectedVarIndex { get; set; }
        public global::AT.ATStep SelectedVarItem { get; set; }
        public bool SelectedVarItemEnabled { get; set; }
        public bool SelectedVarItemBpEnabled { get; set; }
    }

    /// <summary>
    /// Edit history of a script tab: Add records the state after an edit, Undo and Redo move
    /// back and forth through the states (null when there is none), an edit after an undo drops
    /// the states that could have been redone.
    /// </summary>
    public class AtUndoRedoList
    {
        readonly List<AtUndoRedoNode> _states = new List<AtUndoRedoNode>();
        int _current = -1;

        public bool CanUndo => _current > 0;

        public bool CanRedo => _current < _states.Count - 1;

        public void Add(AtUndoRedoNode state)
        {
            _states.RemoveRange(_current + 1, _states.Count - _current - 1);
            _states.Add(state);
            _current = _states.Count - 1;
        }

        public AtUndoRedoNode Undo() => CanUndo ? _states[--_current] : null;

        public AtUndoRedoNode Redo() => CanRedo ? _states[++_current] : null;

        public void Clear()
        {
            _states.Clear();
            _current = -1;
        }

        /// <summary>
        /// The file now holds the current state: going back to it gives a clean tab, any other
        /// state a dirty one.
        /// </summary>
        public void OnSave()
        {
            for (var i = 0; i < _states.Count; i++) { _states[i].DirtyFile = i != _current; }
        }
    }
}
