namespace Quatetec.Toolkit
{
    public static class ToTitleCaseExtension
    {
        /// <summary>
        /// Upper-cases the first character and each character after a space, hyphen or slash, and
        /// lower-cases the rest. "mary-JANE o'neil" becomes "Mary-Jane O'neil".
        /// </summary>
        public static string ToTitleCase(this string value)
        {
            // Null passes straight through, and an empty string comes back empty.
            if (value == null)
                return null;

            // Get a character array from it self:
            char[] characterArray = value.ToCharArray();

            // By default, I'm setting the Bool as true:
            bool capitalizeNext = true;

            for (int i = 0; i < characterArray.Length; i++)
            {
                // If the Bool is true... then we will attempt to make it upper-case:
                if (capitalizeNext)
                {
                    // Only the character right after a separator is capitalised, even if it is
                    // another separator, so "a  b" becomes "A  b".
                    characterArray[i] = char.ToUpper(characterArray[i]);
                    // Set capitalizeNext to false, because we want to make the next letter lower-case:
                    capitalizeNext = false;
                }
                else
                {
                    if (characterArray[i] == ' ' || characterArray[i] == '-' || characterArray[i] == '/')
                    {
                        // Found a word separator...
                        // In this case, we want the next LETTER to be UPPER-CASE
                        // because that should be the first letter of the next word.
                        // Set the current bool as true.
                        capitalizeNext = true;
                    }
                    else
                    {
                        // If it's a normal LETTER, make it lower-case:
                        characterArray[i] = char.ToLower(characterArray[i]);
                    }
                }
            }

            // Return the new STRING:
            return new string(characterArray);
        }
    }
}
