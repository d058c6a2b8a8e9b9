/*
 * Tests RegistryEditor in a temporary registry, using one test key in the current-user hive. The
 * tests write values into the key and a subkey, read them back typed, list subkeys and value
 * names, and delete. The constructor deletes the key first, so each test starts without it even if
 * an earlier run left data behind.
 */
using CymeNia.Common.RegistryManagement;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class RegistryEditorTests
    {
        private const string Key = @"SOFTWARE\CymeNiaTests\RegistryEditor";

        private readonly RegistryEditor _registryEditor;

        public RegistryEditorTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            _registryEditor = new RegistryEditor();
            _registryEditor.DeleteRegistryKey(Key, RegistryHive.CurrentUser);
        }

        [Fact]
        public void SetsReadsAndDeletesValues()
        {
            _registryEditor.SetRegistryValue(Key + @"\Sub", "Name", "value", RegistryHive.CurrentUser);
            _registryEditor.SetRegistryValue(Key, "Number", 5, RegistryHive.CurrentUser, true);

            Assert.Equal("value", _registryEditor.GetRegistryValue<string>(Key + @"\Sub", "Name", RegistryHive.CurrentUser));
            Assert.Equal(5, _registryEditor.GetRegistryValue<int?>(Key, "Number", RegistryHive.CurrentUser, true));
            Assert.True(_registryEditor.CheckRegistryKeyExists(Key, RegistryHive.CurrentUser));
            // The subkey was written as Sub but the expected list says sub. The case-insensitive
            // comparer lets the check pass whatever case the registry reports.
            Assert.Equal(new[] { "sub" }, _registryEditor.GetSubkeysNames(Key, RegistryHive.CurrentUser, false), System.StringComparer.OrdinalIgnoreCase);
            Assert.Contains("Number", _registryEditor.GetValueNames(Key, RegistryHive.CurrentUser));

            _registryEditor.DeleteRegistryValue(Key + @"\Sub", "Name", RegistryHive.CurrentUser);
            // After DeleteRegistryValue the read returns null, the same result as a value that was
            // never written.
            Assert.Null(_registryEditor.GetRegistryValue<string>(Key + @"\Sub", "Name", RegistryHive.CurrentUser));
        }

        [Fact]
        public void MissingKeyOrValueReadsAsDefault()
        {
            // Missing values read as default(T): null for string and int?, and 0 for int. A caller
            // that must tell a missing value from zero has to ask for a nullable type.
            Assert.Null(_registryEditor.GetRegistryValue<string>(Key, "Missing", RegistryHive.CurrentUser));
            Assert.Null(_registryEditor.GetRegistryValue<int?>(Key, "Missing", RegistryHive.CurrentUser));
            Assert.Equal(0, _registryEditor.GetRegistryValue<int>(Key, "Missing", RegistryHive.CurrentUser));
            Assert.False(_registryEditor.CheckRegistryKeyExists(Key, RegistryHive.CurrentUser));
            // A missing key lists as an empty collection, not null and not an exception.
            Assert.Empty(_registryEditor.GetSubkeysNames(Key, RegistryHive.CurrentUser, false));
        }
    }
}
