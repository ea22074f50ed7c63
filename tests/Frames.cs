using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SolmeTix;

namespace SolmeTix.Tests
{
    /// <summary>The app's frames, as small as the tests need them.</summary>
    public abstract class TestFrame : IFrame
    {
        private FrameState _state;

        public event PropertyChangedEventHandler PropertyChanged;

        public FrameState State
        {
            get => _state;
            set => Set(ref _state, value);
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class TextFrame : TestFrame, IButtonFrame
    {
        private string _displayText;

        public string DisplayText
        {
            get => _displayText;
            set => Set(ref _displayText, value);
        }

        public int Executed { get; private set; }

        public void Execute()
        {
            Executed++;
        }
    }
}
