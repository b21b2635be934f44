using System.Collections.Generic;
using CyviRel.Extensibility.Applications;
using CyviRel.ExternalConnectors.Libs.FlaggedFeatures;
using Xunit;

namespace Enterprise.Tests
{
    public class FlaggedFeaturesTests
    {
        private static ApplicationFlaggedFeatures Flags(string mode, Dictionary<string, string> overrides = null)
        {
            return new ApplicationFlaggedFeatures(new ApplicationContext(new ServerAccess(mode, overrides)));
        }

        [Fact]
        public void ExecutionModeEnablesFeaturesAtOrAboveItsMaturity()
        {
            // DEV turns on Dev, Alpha and Prod features, ALPHA drops Dev, and PROD leaves only
            // Prod. A feature declared Off stays off in all three modes.
            ApplicationFlaggedFeatures dev = Flags("DEV"), alpha = Flags("ALPHA"), prod = Flags("PROD");

            Assert.True(dev.F14416_NewWebUIExt);       // declared Dev
            Assert.True(dev.AutomaticReindexing);      // declared Alpha
            Assert.False(dev.F42303_openInDesktop);    // declared Off
            Assert.False(alpha.F14416_NewWebUIExt);
            Assert.True(alpha.AutomaticReindexing);
            Assert.True(alpha.AllowDeselectClass);     // declared Prod
            Assert.False(prod.AutomaticReindexing);
            Assert.True(prod.AllowDeselectClass);
        }

        [Fact]
        public void UnknownModeFallsBackToProdAndOverridesReplaceTheDeclaredMaturity()
        {
            // Both the unknown mode "OFF" and a null mode are expected to behave like PROD.
            ApplicationFlaggedFeatures flags = Flags("OFF", new Dictionary<string, string>
            {
                { "F42303_openInDesktop", "PROD" },
                { "AllowDeselectClass", "OFF" },
                { "AutomaticReindexing", "alpha" },
            });

            Assert.False(flags.F14416_NewWebUIExt);
            Assert.True(flags.F42303_openInDesktop);
            Assert.False(flags.AllowDeselectClass);
            Assert.False(flags.AutomaticReindexing);   // override casing does not match: no override
            Assert.True(Flags(null).AllowDeselectClass);
        }
    }
}
