// Stand-in for Beebyte.Obfuscator (Beebyte Obfuscator): the Extensions type a using alias names.
namespace Beebyte.Obfuscator
{
    public static class Extensions { }
}
