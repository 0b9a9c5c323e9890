/*
 * Splits an HTML string into a sequence of tokens, read one at a time from a single character
 * position that every reading method shares. PopToken looks at the next characters to choose
 * between text, tag and CDATA, reads that token and leaves the position just after it. PeekToken
 * does the same and then restores the position, and SeekAfterTag pops tokens until one matches a
 * given token. Data must be given through SetData or LoadDataFromFile before any read, since IsEof
 * and every peek use its length.
 */
using System;
using System.IO;

namespace BRIDETOR.InetLib.Html
{
  public class HtmlParser
  {
    private string htmlData;
    /// <summary>
    /// Index of the next unread character in htmlData; SetData puts it back to zero, and positions
    /// outside the data are read as spaces by PeekChar and as empty by PeekString.
    /// </summary>
    private int pointer;

    public bool IsEof
    {
      get { return pointer >= htmlData.Length; }
    }

    public void LoadDataFromFile(string fileName)
    {
      StreamReader sr = new StreamReader(fileName);
      SetData(sr.ReadToEnd());
      sr.Close();
    }

    public void SetData(string data)
    {
      pointer = 0;
      htmlData = data;
    }

    public bool SeekAfterTag(HtmlTokenType tokenType, string tokenText, bool ignoreAttr)
    { // seek after the token open tag with text tokenText
      // - searches for occurence of token open tag with the given text and ignoring attributes if ignoreAttr is set
      // - if the token is found positions the pointer just AFTER the end of the token
      HtmlToken tok = null;
      switch (tokenType)
      {
        case HtmlTokenType.httTag:
          tok = new HtmlTokenTag();
          break;
        case HtmlTokenType.httText:
          tok = new HtmlTokenText();
          break;
        case HtmlTokenType.httCData:
          tok = new HtmlTokenCData();
          break;
      }
      tok.SetTagData(tokenText);

      // The loop test runs before any token is read, so act starts as a bare text token; tokens
      // are then popped until one equals tok or the data runs out, and the final test tells which
      // of the two ended the loop.
      HtmlToken act = new HtmlTokenText(); // != tok

      while (!this.IsEof &&
        !tok.EqualsTo(act, ignoreAttr))
      {
        act = PopToken();
      }

      return tok.EqualsTo(act, ignoreAttr);
    }

    public HtmlToken PeekToken()
    { // gets act token and DOESN'T move token pointer
      // Any token type can be peeked this way, because all reading goes through the one position
      // field.
      int oldPointer = pointer;

      HtmlToken tok = PopToken();

      pointer = oldPointer;

      return tok;
    }

    public HtmlToken PopToken()
    { // gets act token and move token pointer
      HtmlTokenType tokenType = PeekActTokenType();
      HtmlToken tok = null;

      switch (tokenType)
      {
        case HtmlTokenType.httTag:
          tok = new HtmlTokenTag();
          tok.SetTagData(ReadTag());
          break;
        case HtmlTokenType.httText:
          tok = new HtmlTokenText();
          tok.SetTagData(ReadText());
          break;
        case HtmlTokenType.httCData:
          tok = new HtmlTokenCData();
          tok.SetTagData(ReadCData());
          break;
      }

      return tok;
    }

    private HtmlTokenType PeekActTokenType()
    { // gets act token type and DOESN'T move token pointer
      // PeekChar yields a space past the end of the data, so an exhausted parser reports a text
      // token.
      if (PeekChar() != '<')
        return HtmlTokenType.httText;
      // Probably tag or CDATA
      if (PeekChar(1) != '!')
        return HtmlTokenType.httTag;

      if (PeekString(2, 7) == "[CDATA[")
        return HtmlTokenType.httCData;

      return HtmlTokenType.httTag; // <!-- ... -->
    }

    private string ReadTag()
    {
      // Skips the opening '<'; the loop then gathers characters up to the next '<' or '>'. For "<
      // a href=x >" the result after trimming spaces is "a href=x", and "<!-- x -->" gives "!-- x
      // --".
      pointer++;

      string act = "";
      char c = ' ';
      while (!this.IsEof && c != '<' && c != '>')
      {
        c = PopChar();
        switch (c)
        {
          case '<': case '>':
            UnPopChar();
            continue;
          default:
            act += c;
            break;
        }
      }
      PopChar(); // '>' at tag end or '<' which is not read by while loop

      return act.TrimStart(' ').TrimEnd(' ');
    }

    private string ReadText()
    {
      string act = "";
      char c = ' ';
      // Stops in front of a '<' by stepping back one character, so the next token starts on it;
      // for "ab<p>" this returns "ab" with the position on the '<'.
      while (!this.IsEof && c != '<')
      {
        c = PopChar();
        if (c != '<')
          act += c;
        else
          UnPopChar();
      }

      return act;
    }

    private string ReadCData()
    { // SAMPLE: <![CDATA[ ... ]]>
      // Skips the nine characters of "<![CDATA["; a lone ']' not followed by "]>" is kept, so
      // "<![CDATA[a]b]]>" gives "a]b" and leaves the position after "]]>".
      pointer += 9;

      string act = "";
      char c = ' ';
      bool bEnd = false;
      while (!this.IsEof && !bEnd)
      {
        c = PopChar();
        if (c == ']' && PeekString(0, 2) == "]>")
        {
          bEnd = true;
          pointer += 2;
        }
        else
        {
          act += c;
        }
      }

      return act;
    }

    private char PopChar()
    {
      char ch = PeekChar();
      pointer++;
      return ch;
    }

    private void UnPopChar()
    {
      pointer--;
    }

    private char PeekChar()
    {
      return PeekChar(0);
    }

    private char PeekChar(int offset)
    {
      // Any position outside the data reads as a space, so lookahead near either end never throws.
      if (pointer + offset < 0 || pointer + offset >= htmlData.Length)
        return ' ';

      return htmlData[pointer + offset];
    }

    private string PeekString(int offset, int length)
    {
      if (pointer + offset < 0 || pointer + offset >= htmlData.Length || length <= 0)
        return "";

      // Shortens a range that runs past the end: with data "<!x" and the position at 0,
      // PeekString(2, 7) cuts the length to 1 and returns "x".
      if (pointer + offset + length > htmlData.Length)
        length = htmlData.Length - pointer - offset;

      return htmlData.Substring(pointer + offset, length);
    }
  }

  #region HtmlToken
  public abstract class HtmlToken
  {
    public HtmlTokenType type;

    public abstract void SetTagData(string data);

    /// <summary>
    /// The base comparison checks only the type field; subclasses add their own checks of content.
    /// </summary>
    public virtual bool EqualsTo(HtmlToken cmpToken, bool ignoreAttr)
    {
      if (cmpToken.type != type)
        return false;

      return true;
    }
  }

  public class HtmlTokenText : HtmlToken
  {
    public string text;

    public HtmlTokenText()
    {
      type = HtmlTokenType.httText;
    }

    public override void SetTagData(string data)
    {
      this.text = data;
    }

    public override bool EqualsTo(HtmlToken cmpToken, bool ignoreAttr)
    {
      if (!base.EqualsTo(cmpToken, ignoreAttr))
        return false;

      // Two text tokens are equal when the types match and their text is the same string, compared
      // ordinally by ==.
      HtmlTokenText cmpText = cmpToken as HtmlTokenText;

      return cmpText.text == this.text;
    }
  }
  #endregion
}
