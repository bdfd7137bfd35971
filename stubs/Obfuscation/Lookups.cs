// Stand-in for the obfuscator's runtime: its string lookups and start hooks.
// Every lookup returns the placeholder "s" + n (the same for the same number, never text);
// the hooks do nothing. Nothing here decodes the program's hidden strings.
namespace StringTable
{
    public static class StringResources2
    {
        public static string N1mX7xnWqy(int n) { return ObfuscatorRuntime.Placeholder.Of(n); }
        public static string GetString(int n) { return ObfuscatorRuntime.Placeholder.Of(n); }
    }
}

namespace StringLookupTable
{
    public static class gqQZQhMfF9hYVrNE1v
    {
        public static string JgfRFpaLvE(int n) { return ObfuscatorRuntime.Placeholder.Of(n); }
    }
}

namespace M86lDhjXQOpZFqZJNE
{
    public static class IaIthjAKKGV71xf5o4
    {
        public static string hGrjhdLGUT(int n) { return ObfuscatorRuntime.Placeholder.Of(n); }
    }
}

namespace AppBootstrapper
{
    public static class Bootstrapper
    {
        public static void h5YV57GzVVvhA() { }
        public static void Initialize() { }
    }
}

namespace ObfuscatorRuntime
{
    public static class Placeholder
    {
        public static string Of(int n) { return "s" + n; }
    }
}

public static class StringLookup
{
    public static string Get(int n) { return ObfuscatorRuntime.Placeholder.Of(n); }
    public static string GetString(int n) { return ObfuscatorRuntime.Placeholder.Of(n); }
    public static string KxZTkGSl5q(int n) { return ObfuscatorRuntime.Placeholder.Of(n); }
    public static string N1mX7xnWqy(int n) { return ObfuscatorRuntime.Placeholder.Of(n); }
}
