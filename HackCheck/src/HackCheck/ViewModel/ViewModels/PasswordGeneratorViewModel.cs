/*
 * Backs the password generator popup by exposing App.Settings.PasswordGeneratorOptions as bindable
 * properties and calling App.Settings.Save after every change. Allowed classes are bits in
 * ValidCharacters, read back through HasFlag. The four require flags live in private fields, and
 * UpdateRequiredCharacterClassOption copies them into the RequiredCharacterClasses list. The
 * require and allow setters call each other: requiring a class allows it, and disallowing a class
 * drops its requirement, so a required class stays allowed. Generating reads the live options
 * object, and copying is enabled only once Password holds non-whitespace text.
 */
using HackCheck.Model.Password;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using HackCheck.View.Windows;
using System.Windows;
using System.Windows.Input;

namespace HackCheck.ViewModel.ViewModels;

public class PasswordGeneratorViewModel : BaseViewModel
{
    private string _password = string.Empty;

    /// <summary>
    /// Used to toggle the background blur and to close the generator.
    /// </summary>
    private readonly InternalPopupViewModel _internalPopupViewModel;

    private bool _showPasswordGeneratorPopup;

    /// <summary>
    /// These require fields are what UpdateRequiredCharacterClassOption reads, so a setter must
    /// assign its field before calling it.
    /// </summary>
    private bool _requireLowerCase;

    private bool _requireUpperCase;

    private bool _requireDigit;

    private bool _requireSpecial;

    public PasswordGeneratorViewModel(InternalPopupViewModel internalPopupViewModel)
    {
        _internalPopupViewModel = internalPopupViewModel;
        CloseDialogCommand = new RelayCommand(CloseDialog);
        // The command parameter is ignored; the options come from App.Settings.
        GeneratePasswordCommand = new RelayCommand(o => GeneratePassword());
        // CanExecute keeps copying disabled while Password is empty, which holds from construction
        // until the first generation.
        CopyPasswordToClipboardCommand = new RelayCommand(o => CopyPasswordToClipboard(),
            o => !string.IsNullOrWhiteSpace(Password));
        // Must run before InitRequiredCharacterClassProperties and before any binding reads a
        // property, because every options property dereferences this object with no null check.
        if (App.Settings.PasswordGeneratorOptions == null)
            App.Settings.PasswordGeneratorOptions = PasswordGeneratorOptions.Default();
        
        InitRequiredCharacterClassProperties();
    }

    public bool ShowPasswordGeneratorPopup
    {
        get => _showPasswordGeneratorPopup;
        set
        {
            // Runs before SetProperty, so the blur is toggled on every assignment, even when the
            // value does not change.
            _internalPopupViewModel.ToggleBackgroundBlur(value);
            SetProperty(ref _showPasswordGeneratorPopup, value);
        }
    }

    public string Password
    {
        get => _password;
        // Only GeneratePassword assigns this.
        private set => SetProperty(ref _password, value);
    }

    public int Length
    {
        get => App.Settings.PasswordGeneratorOptions.Length;
        set
        {
            // No range check happens here; the bound value is stored and saved as given.
            App.Settings.PasswordGeneratorOptions.Length = value;
            InvokePropertyChanged(nameof(Length));
            App.Settings.Save();
        }
    }

    public bool RequireLowerCase
    {
        get => _requireLowerCase;
        set
        {
            // The field is set first because UpdateRequiredCharacterClassOption reads it. The
            // chained allow setter cannot recurse back, since AllowLowerCase changes
            // RequireLowerCase only when set to false.
            SetProperty(ref _requireLowerCase, value);
            if (value)
            {
                AllowLowerCase = true;
            }

            UpdateRequiredCharacterClassOption();
            App.Settings.Save();
        }
    }

    public bool RequireUpperCase
    {
        get => _requireUpperCase;
        set
        {
            // Same order and reasoning as RequireLowerCase: set the field, force the class
            // allowed, then rebuild and save.
            SetProperty(ref _requireUpperCase, value);
            if (value)
            {
                AllowUpperCase = true;
            }

            UpdateRequiredCharacterClassOption();
            App.Settings.Save();
        }
    }

    public bool RequireDigit
    {
        get => _requireDigit;
        set
        {
            // Same order and reasoning as RequireLowerCase, for digits.
            SetProperty(ref _requireDigit, value);
            if (value)
            {
                AllowDigits = true;
            }

            UpdateRequiredCharacterClassOption();
            App.Settings.Save();
        }
    }

    public bool RequireSpecial
    {
        get => _requireSpecial;
        set
        {
            // Same order and reasoning as RequireLowerCase, for the special classes.
            SetProperty(ref _requireSpecial, value);
            if (value)
            {
                AllowSpecial = true;
            }
            UpdateRequiredCharacterClassOption();
            App.Settings.Save();
        }
    }

    public bool AllowUpperCase
    {
        get => App.Settings.PasswordGeneratorOptions.ValidCharacters.HasFlag(CharacterClass.UpperCase);
        set
        {
            if (value)
                App.Settings.PasswordGeneratorOptions.ValidCharacters |= CharacterClass.UpperCase;
            else
            {
                App.Settings.PasswordGeneratorOptions.ValidCharacters &= ~CharacterClass.UpperCase;
                // Clearing the requirement rebuilds RequiredCharacterClasses and saves through
                // RequireUpperCase. Enabling changes no require flag, so this setter needs no
                // rebuild of its own.
                RequireUpperCase = false;
            }

            InvokePropertyChanged(nameof(AllowUpperCase));
            App.Settings.Save();
        }
    }

    public bool AllowLowerCase
    {
        get => App.Settings.PasswordGeneratorOptions.ValidCharacters.HasFlag(CharacterClass.LowerCase);
        set
        {
            if (value)
                App.Settings.PasswordGeneratorOptions.ValidCharacters |= CharacterClass.LowerCase;
            else
            {
                App.Settings.PasswordGeneratorOptions.ValidCharacters &= ~CharacterClass.LowerCase;
                // Same as AllowUpperCase: the requirement is dropped so a disallowed class is
                // never required.
                RequireLowerCase = false;
            }

            InvokePropertyChanged(nameof(AllowLowerCase));
            App.Settings.Save();
        }
    }

    public bool AllowDigits
    {
        get => App.Settings.PasswordGeneratorOptions.ValidCharacters.HasFlag(CharacterClass.Digits);
        set
        {
            if (value)
                App.Settings.PasswordGeneratorOptions.ValidCharacters |= CharacterClass.Digits;
            else
            {
                App.Settings.PasswordGeneratorOptions.ValidCharacters &= ~CharacterClass.Digits;
                // Same as AllowUpperCase, for digits.
                RequireDigit = false;
            }

            InvokePropertyChanged(nameof(AllowDigits));
            App.Settings.Save();
        }
    }

    public bool AllowSpecial
    {
        // HasFlag is true only when every bit of CharacterClasses.Special is set in
        // ValidCharacters.
        get => App.Settings.PasswordGeneratorOptions.ValidCharacters.HasFlag(CharacterClasses.Special);
        set
        {
            if (value)
                App.Settings.PasswordGeneratorOptions.ValidCharacters |= CharacterClasses.Special;
            else
            {
                App.Settings.PasswordGeneratorOptions.ValidCharacters &= ~CharacterClasses.Special;
                RequireSpecial = false;
            }

            // Unlike the other three class setters, this one always rebuilds the list, including
            // when the value is true.
            UpdateRequiredCharacterClassOption();
            InvokePropertyChanged(nameof(AllowSpecial));
            App.Settings.Save();
        }
    }

    public bool AllowMinus
    {
        get => App.Settings.PasswordGeneratorOptions.ValidCharacters.HasFlag(CharacterClass.Minus);
        set
        {
            if (value)
                App.Settings.PasswordGeneratorOptions.ValidCharacters |= CharacterClass.Minus;
            else
                App.Settings.PasswordGeneratorOptions.ValidCharacters &= ~CharacterClass.Minus;

            // The special requirement entry includes Minus when it is allowed, so toggling it must
            // rebuild the list even though no require flag changes.
            UpdateRequiredCharacterClassOption();
            InvokePropertyChanged(nameof(AllowMinus));
            App.Settings.Save();
        }
    }

    public bool AllowUnderscore
    {
        get => App.Settings.PasswordGeneratorOptions.ValidCharacters.HasFlag(CharacterClass.Underscore);
        set
        {
            if (value)
                App.Settings.PasswordGeneratorOptions.ValidCharacters |= CharacterClass.Underscore;
            else
                App.Settings.PasswordGeneratorOptions.ValidCharacters &= ~CharacterClass.Underscore;

            // Rebuilt for the same reason as AllowMinus, since Underscore can join the special
            // entry.
            UpdateRequiredCharacterClassOption();
            InvokePropertyChanged(nameof(AllowUnderscore));
            App.Settings.Save();
        }
    }

    public bool AllowBrackets
    {
        get => App.Settings.PasswordGeneratorOptions.ValidCharacters.HasFlag(CharacterClass.Brackets);
        set
        {
            if (value)
                App.Settings.PasswordGeneratorOptions.ValidCharacters |= CharacterClass.Brackets;
            else
                App.Settings.PasswordGeneratorOptions.ValidCharacters &= ~CharacterClass.Brackets;

            // Rebuilt for the same reason as AllowMinus, since Brackets can join the special
            // entry.
            UpdateRequiredCharacterClassOption();
            InvokePropertyChanged(nameof(AllowBrackets));
            App.Settings.Save();
        }
    }

    public bool AllowCharacterRepetition
    {
        get => App.Settings.PasswordGeneratorOptions.AllowCharacterRepetition;
        set
        {
            App.Settings.PasswordGeneratorOptions.AllowCharacterRepetition = value;
            InvokePropertyChanged(nameof(AllowCharacterRepetition));
            App.Settings.Save();
        }
    }

    public bool ExcludeLookAlikes
    {
        get => App.Settings.PasswordGeneratorOptions.ExcludeLookAlikes;
        set
        {
            App.Settings.PasswordGeneratorOptions.ExcludeLookAlikes = value;
            InvokePropertyChanged(nameof(ExcludeLookAlikes));
            App.Settings.Save();
        }
    }

    public ICommand CloseDialogCommand { get; }

    public ICommand GeneratePasswordCommand { get; }

    public ICommand CopyPasswordToClipboardCommand { get; }

    private void CloseDialog(object obj)
    {
        // The as cast passes null when the command parameter is not a MainWindow.
        _internalPopupViewModel.ClosePasswordGenerator(obj as MainWindow);
    }

    private void CopyPasswordToClipboard() => Clipboard.SetText(Password);

    /// <summary>
    /// Uses the live options object, so the most recent setting changes apply to the next password.
    /// </summary>
    private void GeneratePassword() => Password = PasswordGenerator.Generate(App.Settings.PasswordGeneratorOptions);

    /// <summary>
    /// Writes the backing fields directly instead of the properties, so construction triggers no
    /// saves, no list rebuild and no allow changes. A flag becomes true if any entry contains its
    /// bits. An entry with extra bits, such as Special combined with Minus, still matches Special.
    /// </summary>
    private void InitRequiredCharacterClassProperties()
    {
        // require initialization flags
        foreach (var requiredClasses in App.Settings.PasswordGeneratorOptions.RequiredCharacterClasses)
        {
            if (requiredClasses.HasFlag(CharacterClass.LowerCase)) _requireLowerCase = true;
            if (requiredClasses.HasFlag(CharacterClass.UpperCase)) _requireUpperCase = true;
            if (requiredClasses.HasFlag(CharacterClass.Digits)) _requireDigit = true;
            if (requiredClasses.HasFlag(CharacterClasses.Special)) _requireSpecial = true;
        }
    }

    private void UpdateRequiredCharacterClassOption()
    {
        // The list is rebuilt from scratch on each call, so repeated calls never duplicate
        // entries. With no require flags set, the list ends empty.
        App.Settings.PasswordGeneratorOptions.RequiredCharacterClasses.Clear();
        
        if (_requireLowerCase)
            App.Settings.PasswordGeneratorOptions.RequiredCharacterClasses.Add(CharacterClass.LowerCase);

        if (_requireUpperCase)
            App.Settings.PasswordGeneratorOptions.RequiredCharacterClasses.Add(CharacterClass.UpperCase);

        if (_requireDigit)
            App.Settings.PasswordGeneratorOptions.RequiredCharacterClasses.Add(CharacterClass.Digits);

        if (_requireSpecial)
        {
            // Example: with RequireSpecial and RequireLowerCase on, and only AllowUnderscore among
            // the three extras, the list becomes LowerCase followed by CharacterClasses.Special |
            // CharacterClass.Underscore.
            var specialRequirements = CharacterClasses.Special;
            // These getters read the current ValidCharacters bits, so the entry tracks whatever is
            // allowed right now.
            if (AllowMinus)
                specialRequirements |= CharacterClass.Minus;
            if (AllowUnderscore)
                specialRequirements |= CharacterClass.Underscore;
            if (AllowBrackets)
                specialRequirements |= CharacterClass.Brackets;
            App.Settings.PasswordGeneratorOptions.RequiredCharacterClasses.Add(specialRequirements);
        }
    }
}
