using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// The client's check of a text the player typed before it is sent (class name, notice,
    /// description): the blanks the kind of text allows (SpaceChk, as int) and the bad-word tables.
    /// Empty text passes; callers that need text check that themselves.
    /// </summary>
    public static class StringValidationWB
    {
        public enum buildResult
        {
            SUCCESS = 1,
            HAS_SPACE = 2,
            HAS_NEWLINE = 3,
            HAS_DISABLE_WORD = 4
        }

        public static int isValidString(int spaceChk, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return (int)buildResult.SUCCESS;
            }
            if (spaceChk < (int)SpaceChk.NEWLINE && (value.Contains("\n") || value.Contains("\r")))
            {
                return (int)buildResult.HAS_NEWLINE;
            }
            if (spaceChk == (int)SpaceChk.NOSPACE)
            {
                foreach (char c in value)
                {
                    if (char.IsWhiteSpace(c))
                    {
                        return (int)buildResult.HAS_SPACE;
                    }
                }
                // A name is also checked against the table of words no name may hold.
                foreach (DisableWordName word in DisableWordName.Data.Values)
                {
                    if (!string.IsNullOrEmpty(word.word) && value.Contains(word.word))
                    {
                        return (int)buildResult.HAS_DISABLE_WORD;
                    }
                }
            }
            foreach (DisableWord word in DisableWord.Data.Values)
            {
                if (!string.IsNullOrEmpty(word.word) && value.Contains(word.word))
                {
                    return (int)buildResult.HAS_DISABLE_WORD;
                }
            }
            return (int)buildResult.SUCCESS;
        }
    }
}
