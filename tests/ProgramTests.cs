/*
 * Tests the program's entry logic. Run reads a finger number from its second argument, given bare
 * or behind a "soltanix:" prefix with or without slashes, and rejects "11" and non-numbers. With
 * no argument, Run writes the soltanix URL protocol under the current user's registry and returns
 * 0. GetPublishedVersion reads the version from a ".manifest" file beside the executable and
 * returns an empty string when that file is absent.
 */
using Microsoft.Win32;
using System;
using SoltaNix.Base.Biometria;
using System.IO;
using Xunit;

namespace SoltaNix.Desktop.Neurotec.V3.Tests
{
    public class ProgramTests
    {
        [Theory]
        [InlineData("soltanix://3/", true, 3)]
        [InlineData("soltanix:10", true, 10)]
        [InlineData("7", true, 7)]
        [InlineData("soltanix://11", false, 0)]
        [InlineData("soltanix://x", false, 0)]
        public void Run_le_o_dedo_do_parametro(string parametro, bool valido, int dedo)
        {
            var inicio = ProgramManager.Run(new[] { "exe", parametro }, "soltanix", "SoltaNix");

            Assert.Equal(valido, inicio.Key);
            Assert.Equal(dedo, inicio.Value);
        }

        [Fact]
        public void Run_sem_parametro_registra_o_protocolo_e_deixa_escolher_o_dedo()
        {
            var inicio = ProgramManager.Run(new[] { "exe" }, "soltanix", "SoltaNix");

            Assert.True(inicio.Key);
            Assert.Equal(0, inicio.Value);
            // Run wrote this key, so it exists when the assertions run.
            using (RegistryKey chave = Registry.CurrentUser.OpenSubKey(@"Software\Classes\soltanix"))
            {
                Assert.Equal("URL:SoltaNix", chave.GetValue(""));
                Assert.Equal("", chave.GetValue("URL Protocol"));
                // The executable path and %1 are each quoted, so a path with spaces and the whole
                // URL both arrive as single arguments.
                Assert.Equal("\"" + typeof(Program).Assembly.Location + "\" \"%1\"", chave.OpenSubKey(@"shell\open\command").GetValue(""));
            }
        }

        [Fact]
        public void GetPublishedVersion_le_o_manifesto_ao_lado_do_exe()
        {
            // CodeBase is a file URI; LocalPath turns it into a file path, and the manifest name
            // is that path plus ".manifest".
            string manifesto = new Uri(typeof(Program).Assembly.CodeBase).LocalPath + ".manifest";
            File.WriteAllText(manifesto, "<?xml version=\"1.0\" encoding=\"utf-8\"?><asmv1:assembly xmlns:asmv1=\"urn:schemas-microsoft-com:asm.v1\">"
                + "<asmv1:assemblyIdentity name=\"SoltaNix.Desktop.Neurotec.V3.exe\" version=\"1.2.3.4\" /></asmv1:assembly>");
            try
            {
                Assert.Equal("1.2.3.4", Program.GetPublishedVersion());
            }
            finally
            {
                File.Delete(manifesto);
            }
            // Once the manifest is deleted, the same call returns an empty string.
            Assert.Equal("", Program.GetPublishedVersion());
        }
    }
}
