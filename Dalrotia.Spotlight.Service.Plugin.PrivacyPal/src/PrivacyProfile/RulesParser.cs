/*
 * Turns semicolon-separated rule lines into TuningRule objects held in a privacy map. A line with
 * a rule id starts a new rule, and lines without an id continue the rule before them. Each line
 * that passes the checks and has a supported OS version, the id line included, adds one component
 * to the current rule. Bad lines are logged and either ignored or cause their rule to be removed
 * from the map. A rule left with no components is removed when the next rule starts or the input
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using DryIocAttributes;
using Serilog;


namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    [ExportEx(typeof(IRulesParser))]
    public class RulesParser : IRulesParser
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<RulesParser>(Component.ScanAndResolveService);

        private readonly ITuningRuleComponentFactory _tuningRuleComponentFactory;
        private readonly IVersionChecker _versionChecker;

        /// <summary>
        /// Set at the start of each ParseRules call; the helpers write into it.
        /// </summary>
        private IPrivacyMap _privacyMap;

        public RulesParser(ITuningRuleComponentFactory tuningRuleComponentFactory, IVersionChecker versionChecker)
        {
            _tuningRuleComponentFactory = tuningRuleComponentFactory;
            _versionChecker = versionChecker;
        }

        #region Implementation of IRulesParser

        /// <inheritdoc />
        public void ParseRules(List<string> rules, IPrivacyMap privacyMap)
        {
            _privacyMap = privacyMap;
            TuningRule currentRule = null;
            int currentRuleId = 0;
            int lineNumber = 2;
            // The number of RulePart values is the minimum field count a line must have.
            int enumLen = Enum.GetValues(typeof(RulePart)).Length;

            _privacyMap.Clear();

            foreach (var line in rules)
            {
                lineNumber++;
                // Empty lines are skipped but still counted, so reported line numbers stay aligned
                // with the file.
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }
                ParseRule(line, lineNumber, enumLen, ref currentRule, ref currentRuleId);
            }

            // The last rule has no following id line to trigger the empty-rule check, so it is
            // done here.
            CheckAndRemoveEmptyRule(currentRule);
        }

        private TuningRule MakeRule(int ruleId, string[] ruleData)
        {
            var tuningRule = new TuningRule();

            tuningRule.Category = ruleData[(int)RulePart.Category];

            // Registers the category in the map before the rule itself is added.
            _privacyMap.UpdateCategories(tuningRule.Category);

            tuningRule.Id = ruleId;
            // Fields 9/10 (Top/Medium flags) are accessed by fixed index. The common option field
            // is optional and may be beyond the array.
            tuningRule.OsVersions = ruleData[(int)RulePart.OsVersions];

            // A failure reading this field, such as an index past the array, leaves the common
            // option empty rather than failing the rule.
            try
            {
                tuningRule.CommonOptionId = (!string.IsNullOrWhiteSpace(ruleData[(int)RulePart.CommonOptionId]))
                    ? ruleData[(int)RulePart.CommonOptionId]
                    : string.Empty;
            }
            catch (Exception)
            {
                tuningRule.CommonOptionId = string.Empty;
                // optional
            }

            // Only a case-insensitive Y enables the rule for Top or Medium; any other text,
            // including empty, disables it. Missing fields 9 or 10 throw, and ParseRule then logs
            // the error without creating the rule.
            tuningRule.SetEnabledInProfile(PrivacyLevel.Top,
                "Y".Equals(ruleData[9], StringComparison.InvariantCultureIgnoreCase));
            tuningRule.SetEnabledInProfile(PrivacyLevel.Medium,
                "Y".Equals(ruleData[10], StringComparison.InvariantCultureIgnoreCase));
            return tuningRule;
        }

        private void AddRuleParts(TuningRule tuningRule, string[] ruleData)
        {
            // Continuation lines must repeat the rule's category exactly, since string Equals is
            // ordinal and case-sensitive; otherwise ParseRule removes the rule.
            if (!tuningRule.Category.Equals(ruleData[(int)RulePart.Category]))
            {
                throw new Exception("Category doesn't fit.");
            }

            if (string.IsNullOrEmpty(ruleData[(int)RulePart.Name]))
            {
                throw new Exception("Empty name");
            }

            string osVersions = ruleData[(int)RulePart.OsVersions];
            // A line for an unsupported OS version is ignored without error. If every line of a
            // rule is ignored this way, the rule has no components and is removed later.
            if (!_versionChecker.IsSupported(osVersions))
            {
                return;
            }

            var component = _tuningRuleComponentFactory.Create(ruleData);

            // Equal on and off values throw, and ParseRule then removes the whole rule from the
            // map.
            if (component.OffValue != component.OnValue)
            {
                tuningRule.Components.Add(component);
            }
            else
            {
                throw new Exception("ON and OFF values can't be the same");
            }
        }

        /// <summary>
        /// Removes a rule that gained no components. A null rule, left after a skipped or failed
        /// rule, is ignored.
        /// </summary>
        private void CheckAndRemoveEmptyRule(TuningRule rule)
        {
            if (rule == null)
            {
                return;
            }

            if (!rule.Components.Any())
            {
                _privacyMap.RemoveRule(rule.Category, rule);
            }
        }

        private void ParseRule(string line, int lineNumber, int ruleMinFieldNumber, ref TuningRule currentRule, ref int currentRuleId)
        {
            string[] ruleData = line.Split(';');

            // Short lines are logged and ignored without changing the current rule.
            if (ruleData.Length < ruleMinFieldNumber)
            {
                _logger.Error("Insufficient number of fields in the rule definition: {Length} instead of {RuleMinFieldNumber}, line = {LineNumber}", ruleData.Length,
                    ruleMinFieldNumber, lineNumber);
                return;
            }

            // Check if the id field is not empty
            if (!string.IsNullOrEmpty(ruleData[(int)RulePart.RuleId]))
            {
                // Add the current rule to the map and start parsing the new rule
                CheckAndRemoveEmptyRule(currentRule);
                // Reset before the id is parsed. If the id or the rule properties fail, the
                // following continuation lines find no current rule and are ignored until the next
                // id line.
                currentRule = null;
                try
                {
                    currentRuleId = Convert.ToInt32(ruleData[(int)RulePart.RuleId]);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to parse rule id.");
                    return;
                }
            }

            // Check if the category is defined for every rule
            if (currentRule != null && string.IsNullOrWhiteSpace(ruleData[(int)RulePart.Category]))
            {
                _logger.Error("Category is not defined at the line {LineNumber}, rule {CurrentRuleId} is skipped", lineNumber, currentRuleId);
                // The rule already added to the map is dropped. Its later lines are ignored
                // because currentRule is now null.
                _privacyMap.RemoveRule(currentRule.Category, currentRule);
                currentRule = null; // skip rule
                return;
            }

            // Cut off blanks for every field.
            for (int j = 0; j < ruleData.Length; j++)
            {
                // Trimming comes after the id and category checks but before the rule is built, so
                // stored values and the category comparison in AddRuleParts use trimmed text.
                ruleData[j] = ruleData[j].Trim();
            }

            // Make rule if it was not made before
            if (!string.IsNullOrEmpty(ruleData[(int)RulePart.RuleId]))
            {
                try
                {
                    // Added to the map before its first component is parsed; if that component
                    // fails, the rule is removed again below.
                    currentRule = MakeRule(currentRuleId, ruleData);
                    _privacyMap.AddRule(currentRule.Category, currentRule);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to parse properties of the rule {CurrentRuleId}.", currentRuleId);
                    return;
                }
            }

            if (currentRule == null)
            {
                return;
            }

            try
            {
                // The id line itself also supplies the rule's first component.
                AddRuleParts(currentRule, ruleData);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to parse parts of the rule {CurrentRuleId}.", currentRuleId);
                // A bad component line removes the whole rule from the map.
                _privacyMap.RemoveRule(currentRule.Category, currentRule);
            }
        }
        #endregion
    }
}
