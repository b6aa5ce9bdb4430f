/*
 * Treats an ini file as a list of lines: both public methods read the whole file as UTF-8 and find
 * the entry with FindKeyLine, which tracks the current section through IsSection, and a write
 * saves every line back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HWCommonTool.IniTool
{
    /// <summary>
    /// ini文件读写（托管实现，不调用kernel32）。节名和键名不区分大小写。
    /// </summary>
    public class IniTool
    {
        /// <summary>
        /// 读取[section]中key的值；文件、节或键不存在时返回""
        /// </summary>
        public static string GetPrivateProfileString(string section, string key, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "";
            }
            List<string> lines = new List<string>(File.ReadAllLines(filePath, Encoding.UTF8));
            int index = FindKeyLine(lines, section, key);
            if (index < 0)
            {
                return "";
            }
            string line = lines[index];
            // The value is everything after the first '=', trimmed, so "Url = a=b " gives "a=b".
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 写入[section]中key的值；缺少的文件、节或键会被添加，其余各行保持不变
        /// </summary>
        public static void WritePrivateProfileString(string section, string key, string value, string filePath)
        {
            List<string> lines = new List<string>();
            if (File.Exists(filePath))
            {
                // A missing file counts as empty, so the first write creates it with a new section
                // header followed by the key.
                lines.AddRange(File.ReadAllLines(filePath, Encoding.UTF8));
            }
            string newLine = key + "=" + value;
            int index = FindKeyLine(lines, section, key);
            if (index >= 0)
            {
                // The replaced line takes the caller's key spelling, so writing bigversion over
                // BigVersion renames it.
                lines[index] = newLine;
            }
            else
            {
                int sectionIndex = lines.FindIndex(p => IsSection(p, section));
                if (sectionIndex < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(newLine);
                }
                else
                {
                    // 插在该节最后一个非空行之后
                    int insertIndex = sectionIndex + 1;
                    // Scanning stops at the next line starting with '[' and blank lines are passed
                    // over, so for "[A]", "x=1", "", "[B]" the new key lands at index 2 and the
                    // blank line stays before [B].
                    for (int i = sectionIndex + 1; i < lines.Count && !lines[i].Trim().StartsWith("["); i++)
                    {
                        if (lines[i].Trim() != "")
                        {
                            insertIndex = i + 1;
                        }
                    }
                    lines.Insert(insertIndex, newLine);
                }
            }
            File.WriteAllLines(filePath, lines, new UTF8Encoding(false));
        }

        /// <summary>
        /// Both brackets are required and the inner name is trimmed, so "[ serverinfo ]" matches
        /// ServerInfo.
        /// </summary>
        private static bool IsSection(string line, string section)
        {
            string text = line.Trim();
            return text.StartsWith("[") && text.EndsWith("]")
                && string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
        }

        private static int FindKeyLine(List<string> lines, string section, string key)
        {
            bool bInSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("["))
                {
                    // Any line starting with '[' ends the current section, even one without a
                    // closing bracket.
                    bInSection = IsSection(text, section);
                    continue;
                }
                int equalIndex = text.IndexOf('=');
                // equalIndex > 0 skips lines that begin with '='; lines before the first header
                // never match, and only the first matching key counts.
                if (bInSection && equalIndex > 0
                    && string.Equals(text.Substring(0, equalIndex).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
