/*
 * Declares an empty WPF Application subclass with no startup logic or resources of its own.
 */
using System.Windows;

namespace Dranenix
{
    public class App : Application
    {
    }
}
