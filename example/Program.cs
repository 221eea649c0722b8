// The start: plays the phone's part for the app. It creates App, launches it, opens its first
// page and prints the screen; then it reads the user's actions from standard input, one a line,
// and prints the screen after each: tap NAME, pick NAME N, back, deactivate, activate.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.TouchSettings;
using TouchSettings_WinPRTComponent;

// the app's Logging lines, as a debugger would show them
Trace.Listeners.Add(new ConsoleTraceListener());

new App();
PhoneApplicationService.Current.Launch();
App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
PrintScreen();

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }

    int index = 0;
    FrameworkElement target = words.Length > 1 ? Find(App.RootFrame, words[1]) : null;
    ToggleButton toggle = First<ToggleButton>(target);
    Button button = First<Button>(target);
    ListPicker picker = First<ListPicker>(target);
    if (words[0] == "back" && words.Length == 1)
    {
        if (App.RootFrame.PressBackKey())
        {
            Console.WriteLine("The app has closed.");
            break;
        }
    }
    else if (words[0] == "deactivate" && words.Length == 1)
    {
        PhoneApplicationService.Current.Deactivate();
    }
    else if (words[0] == "activate" && words.Length == 1)
    {
        PhoneApplicationService.Current.Activate();
    }
    else if (words[0] == "tap" && words.Length == 2 && toggle != null)
    {
        toggle.IsChecked = toggle.IsChecked != true;
    }
    else if (words[0] == "tap" && words.Length == 2 && button != null)
    {
        button.PerformClick();
    }
    else if (words[0] == "pick" && words.Length == 3 && picker != null
        && int.TryParse(words[2], out index) && index >= 0 && index < picker.Items.Count)
    {
        picker.SelectedIndex = index;
    }
    else
    {
        Console.WriteLine("Not an action on this screen: " + line);
        continue;
    }

    if (CTouchSettingsWinPRT.RebootInitiated)
    {
        Console.WriteLine("The phone restarts.");
        break;
    }

    PrintScreen();
}

// The elements inside this one that are on screen: not collapsed, no closed popup.
static IEnumerable<FrameworkElement> Shown(FrameworkElement element)
{
    return element.GetChildren().Where(child => child.Visibility == Visibility.Visible && !(child is Popup && !((Popup)child).IsOpen));
}

// The element on screen with that name.
static FrameworkElement Find(FrameworkElement element, string name)
{
    return element.Name == name ? element : Shown(element).Select(child => Find(child, name)).FirstOrDefault(found => found != null);
}

// The element itself, or the first one of that type on screen inside it.
static T First<T>(FrameworkElement element) where T : FrameworkElement
{
    return element == null ? null : element as T ?? Shown(element).Select(First<T>).FirstOrDefault(found => found != null);
}

static void PrintScreen()
{
    Console.WriteLine("---- tile: " + ShellTile.ActiveTiles.First().Data.Title);
    Print(App.RootFrame, "");
    Console.WriteLine("----");
}

static void Print(FrameworkElement element, string indent)
{
    if (element is TextBlock && ((TextBlock)element).Text.Length > 0)
    {
        Console.WriteLine(indent + ((TextBlock)element).Text);
    }
    else if (element is ToggleButton)
    {
        Console.WriteLine(indent + (((ToggleButton)element).IsChecked == true ? "[on]  " : "[off] ") + ((ToggleButton)element).Content);
    }
    else if (element is ListPicker)
    {
        var picker = (ListPicker)element;
        for (int i = 0; i < picker.Items.Count; i++)
        {
            Console.WriteLine(indent + (i == picker.SelectedIndex ? "(*) " : "( ) ") + picker.Items[i]);
        }
    }
    else if (element is Button)
    {
        Console.WriteLine(indent + "[" + ((Button)element).Content + "]");
    }
    else if (element is Popup)
    {
        indent += "  | ";
    }

    foreach (var child in Shown(element))
    {
        Print(child, indent);
    }
}
