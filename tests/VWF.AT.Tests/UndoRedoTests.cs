using System.Collections.ObjectModel;
using System.Linq;
using AT;
using VWF.AT.Commands;
using Xunit;

namespace VWF.AT.Tests
{
    public class UndoRedoTests
    {
        static AtUndoRedoNode Point(ObservableCollection<ATStep> steps, bool dirty) => new AtUndoRedoNode
        {
            TestSteps = new ObservableCollection<ATStep>(steps.Select(s => (ATStep)s.Clone())), DirtyFile = dirty
        };

        [Fact]
        public void AnEditIsUndoneAndRedone()
        {
            var list = new AtUndoRedoList();
            var steps = new ObservableCollection<ATStep> { new ATStep { Cmd = new CommentCommand("one"), Enabled = true } };
            list.Add(Point(steps, false));
            steps[0].Cmd.Message = "edited";
            steps.Add(new ATStep { Cmd = new CommentCommand("two"), Enabled = true });
            list.Add(Point(steps, true));
            list.OnSave();

            var before = list.Undo();
            Assert.Equal(new[] { "one" }, before.TestSteps.Select(s => s.Cmd.Message).ToArray());
            Assert.True(before.DirtyFile);
            Assert.Null(list.Undo());

            var after = list.Redo();
            Assert.Equal(new[] { "edited", "two" }, after.TestSteps.Select(s => s.Cmd.Message).ToArray());
            Assert.False(after.DirtyFile);
            Assert.Null(list.Redo());

            // A new edit after an undo drops the state that could have been redone.
            list.Undo();
            list.Add(Point(steps, true));
            Assert.Null(list.Redo());
        }
    }
}
