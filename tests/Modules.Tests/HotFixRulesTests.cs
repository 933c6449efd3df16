/*
 * Calls the updater's rule functions directly, with no app run: version comparison, the manifest
 * diff, the MD5 check of one file, and the parsing of the store and forced hot fix lists. Manifest
 * builds an ABMD5 from alternating path and MD5 arguments. The forced hot fix cases set the
 * HotFixEnv singleton's local manifest before each call.
 */
using System.IO;
using System.Linq;
using Modules_HotFix;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The rules the updater's jobs rest on: version order, manifest diff, MD5 check, version lists.</summary>
    public class HotFixRulesTests
    {
        /// <summary>
        /// Entries carry only RelativePath and MD5, read in pairs from the arguments.
        /// </summary>
        static ABMD5 Manifest(params string[] pathsAndMd5s)
        {
            var manifest = new ABMD5();
            for (int i = 0; i < pathsAndMd5s.Length; i += 2)
                manifest.ABMD5FileList.Add(new ABMD5Base { RelativePath = pathsAndMd5s[i], MD5 = pathsAndMd5s[i + 1] });
            return manifest;
        }

        /// <summary>
        /// Numbers compare as numbers, so 1.9 &lt; 1.10 since 9 &lt; 10. 1.3 against 1.2.9 is
        /// settled at 3 &gt; 2. With all shared numbers equal, the shorter is lower: 1.2 &lt;
        /// 1.2.0. Equal versions are not lower.
        /// </summary>
        [Theory]
        [InlineData("1.9", "1.10", true)]
        [InlineData("1.10", "1.9", false)]
        [InlineData("1.2", "1.2.0", true)]
        [InlineData("1.2.0", "1.2", false)]
        [InlineData("1.3", "1.2.9", false)]
        [InlineData("1.0.0", "1.0.0", false)]
        public void A_version_is_lower_by_its_first_smaller_number_or_else_by_being_shorter(string local, string origin, bool lower)
        {
            Assert.Equal(lower, HotFixUtils.versionLowerToOrigin(local, origin));
        }

        [Fact]
        public void The_diff_lists_origin_files_missing_locally_or_with_another_MD5_but_no_manifest()
        {
            // b.ab has another MD5 and c.ab is missing locally, so both are listed in origin
            // order. a.ab matches, the manifest path is left out, and only-local.ab is ignored
            // because only origin files count.
            var origin = Manifest("a.ab", "1", "b.ab", "2", "c.ab", "3", "assets/m/ABMD5.bytes", "4");
            var local = Manifest("a.ab", "1", "b.ab", "9", "only-local.ab", "5");
            Assert.Equal(new[] { "b.ab", "c.ab" }, HotFixUtils.GetDiffMD5File(origin, local).Select(f => f.RelativePath));
        }

        [Theory]
        [InlineData("lobby.ab", "shipped", true)]
        [InlineData("lobby.ab", "damaged", false)]
        [InlineData("other.ab", "shipped", false)]
        [InlineData(null, "shipped", false)]
        public void A_file_passes_the_MD5_check_only_when_the_manifest_lists_its_path_with_its_MD5(string listed, string content, bool passes)
        {
            // The MD5 is taken of "shipped" before the content is rewritten, so "damaged" fails.
            // "other.ab" lists the right MD5 under another path, and the empty manifest lists
            // nothing.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "shipped");
            var manifest = listed == null ? new ABMD5() : Manifest(listed, MD5Manager.BuildFileMd5(file));
            File.WriteAllText(file, content);
            var result = HotFixUtils.MD5Check(manifest, "lobby.ab", file);
            File.Delete(file);
            Assert.Equal(passes, result);
        }

        [Theory]
        [InlineData("5,7-9", 5, true)]
        [InlineData("5,7-9", 6, false)]
        [InlineData("5,7-9", 7, true)]
        [InlineData("5,7-9", 9, true)]
        [InlineData("", 5, false)]
        public void The_store_update_list_holds_version_codes_and_inclusive_ranges(string list, int versionCode, bool forced)
        {
            // "5,7-9" holds 5 and the inclusive range 7 to 9. Code 6 falls in neither, and an
            // empty list holds no code.
            Assert.Equal(forced, new HotFixCDNInfo { forceUpdateStore = list }.IsForceUpdateStore(versionCode));
        }

        [Theory]
        [InlineData("1.0.3", "1.0.3", true)]
        [InlineData("1.0.0-1.0.5", "1.0.0", true)]
        [InlineData("1.0.0-1.0.5", "1.0.3", true)]
        [InlineData("1.0.0-1.0.5", "1.0.10", false)]
        [InlineData("1.0.9,1.0.0-1.0.2", "1.0.2", true)]
        [InlineData("", "1.0.3", false)]
        public void The_forced_hot_fix_list_holds_versions_and_inclusive_version_ranges(string list, string local, bool forced)
        {
            // IsForceHotFix is checked against the version in HotFixEnv's local manifest, set here
            // per case. Ranges follow version order, so 1.0.10 is above 1.0.5 and outside the
            // range.
            Singleton<HotFixEnv>.Instance.localAbmd5 = new ABMD5 { BundleVersion = local };
            Assert.Equal(forced, new HotFixCDNInfo { forceHotfix = list }.IsForceHotFix());
        }
    }
}
