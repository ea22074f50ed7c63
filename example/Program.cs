// Starts the host stand-in and the library, binds a small sign-up page to a view model of its
// own, then acts as a user would: types the name given as the first argument, clicks the button
// and toggles the switch, printing what the views show and what the view model received.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SolmeTix;
using SolmeTix.Stubs;
using FrameBinder = SolmeTix.MAUI.Presentation.FrameBinder;

// Without an argument the entry is typed "hello"; running with "Ann" types "Ann".
var name = args.Length > 0 ? args[0] : "hello";

Host.Run(() =>
{
    // The modules run in the given order before any view is bound, so what they register exists
    // when the bindings below are made.
    Bootstrapper.Run(new PresentationModule(), new PresentationMapsModule());

    var viewModel = new SignUpVM();
    var greeting = new Label();
    var nameEntry = new Entry();
    var submit = new Button();
    var agree = new Switch();
    var page = new ContentPage { Content = new VerticalStackLayout { greeting, nameEntry, submit, agree } };

    // These three views take their frames by property path on SignUpVM, while the switch is handed
    // its frame object directly.
    greeting.SetBinding(FrameBinder.FrameProperty, nameof(SignUpVM.Greeting));
    nameEntry.SetBinding(FrameBinder.FrameProperty, nameof(SignUpVM.Name));
    submit.SetBinding(FrameBinder.FrameProperty, nameof(SignUpVM.Submit));
    agree.BindFrame(viewModel.Agree);
    page.BindFrame(viewModel);

    // Prints both sides after each step, so a change can be seen crossing from view to view model
    // or back.
    void Show(string step)
    {
        Console.WriteLine($"{step}:");
        Console.WriteLine($"  label  \"{greeting.Text}\"");
        Console.WriteLine($"  entry  \"{nameEntry.Text}\" (placeholder \"{nameEntry.Placeholder}\")");
        Console.WriteLine($"  button \"{submit.Text}\" enabled={submit.IsEnabled}");
        Console.WriteLine($"  switch {agree.IsToggled}");
        Console.WriteLine($"  view model: name \"{viewModel.Name.Text}\", agreed {viewModel.Agree.Checked}, submitted {viewModel.Submit.Clicks} time(s)");
    }

    Show("bound");
    ((IView)nameEntry).IsFocused = true;
    nameEntry.Text = name;
    ((IView)nameEntry).IsFocused = false;
    Show($"typed \"{name}\"");
    // If the toggle reaches Agree.Checked, the handler in SignUpVM's constructor sets Submit to
    // Normal, and the next print shows whether the button followed.
    agree.IsToggled = true;
    Show("toggled the switch");
    // If the click reaches Submit.Execute, Clicks becomes 1 and the button text "Signed up (1)".
    submit.SendClicked();
    Show("clicked the button");
});

/// <summary>What the app's frames share: a state and their property changes.</summary>
abstract class Notifier : IFrame
{
    private FrameState _state;

    public event PropertyChangedEventHandler PropertyChanged;

    public FrameState State
    {
        get => _state;
        set => Set(ref _state, value);
    }

    /// <summary>
    /// Assigns and raises PropertyChanged on every call, even when the value is unchanged; the name
    /// defaults to the calling property's.
    /// </summary>
    protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

/// <summary>
/// Its constructor ties the frames together: a change on Name rewrites Greeting, and a change on
/// Agree decides whether Submit is enabled.
/// </summary>
class SignUpVM : Notifier, IPageVM
{
    private bool _active;

    public SignUpVM()
    {
        // Runs on any property change of Name, not only Text. Null gives "Hello, stranger!", "Ann"
        // gives "Hello, Ann!", and an empty string gives "Hello, !" since ?? replaces only null.
        Name.PropertyChanged += (sender, e) => Greeting.DisplayText = $"Hello, {Name.Text ?? "stranger"}!";
        // Only true enables Submit; false and null both give Disabled.
        Agree.PropertyChanged += (sender, e) => Submit.State = Agree.Checked == true ? FrameState.Normal : FrameState.Disabled;
    }

    public bool Active
    {
        get => _active;
        set => Set(ref _active, value);
    }

    public TextFrame Greeting { get; } = new TextFrame { DisplayText = "Hello, stranger!" };

    public NameEditor Name { get; } = new NameEditor();

    /// <summary>
    /// Starts Disabled to agree with Agree's initial false, since the handler above runs only after
    /// Agree's first change.
    /// </summary>
    public SubmitButton Submit { get; } = new SubmitButton { State = FrameState.Disabled };

    public AgreeCheckBox Agree { get; } = new AgreeCheckBox();
}

class TextFrame : Notifier, ITextFrame
{
    private string _displayText;

    public string DisplayText
    {
        get => _displayText;
        set => Set(ref _displayText, value);
    }
}

class NameEditor : Notifier, ITextEditorFrame
{
    private string _text;
    private bool _active;

    public string Text
    {
        get => _text;
        set
        {
            // DisplayText has no setter, so this second Set reassigns the same value only to raise
            // DisplayText's change as well. "Ann" shows as "name: Ann", and null or empty shows as
            // "".
            Set(ref _text, value);
            Set(ref _text, value, nameof(DisplayText));
        }
    }

    public string DisplayText => string.IsNullOrEmpty(Text) ? "" : $"name: {Text}";

    public string Hint => "your name";

    public string DisplayHint => "Your name";

    public bool Active
    {
        get => _active;
        set => Set(ref _active, value);
    }

    public int MaxLength => 20;

    public InputType InputType => InputType.Text;

    public EditorRequestType ReturnKeyType => EditorRequestType.Done;

    public bool DoneToolbarRequired => false;

    public string DoneToolbarButtonName => null;

    public void RequestEditorAction(EditorRequestType requestType)
    {
    }
}

class SubmitButton : TextFrame, IButtonFrame
{
    public SubmitButton()
    {
        DisplayText = "Sign up";
    }

    public int Clicks { get; private set; }

    /// <summary>
    /// Each call counts and relabels: a second click shows "Signed up (2)".
    /// </summary>
    public void Execute()
    {
        Clicks++;
        DisplayText = $"Signed up ({Clicks})";
    }
}

class AgreeCheckBox : Notifier, ICheckBoxFrame
{
    /// <summary>
    /// Starts false rather than null, in step with Submit starting Disabled.
    /// </summary>
    private bool? _checked = false;

    public bool? Checked
    {
        get => _checked;
        set => Set(ref _checked, value);
    }
}
