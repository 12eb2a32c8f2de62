/*
 * Builds Korean syllables from individually typed jamo for a text field with a cursor. The text is
 * kept as three parts: the committed text before m_input_stream_pos, the syllables composed from
 * m_input_keycode, and m_input_postfix after the cursor. Each edit rebuilds m_input_stream from
 * these parts. MixHangeul composes with the formula base + (initial × 21 + vowel) × 28 + final; as
 * a side effect it moves the cursor past each piece it completes and trims the keycode to the jamo
 * still open. MovePosition, Input_End and Input_Delete commit the open syllable by emptying the
 * keycode.
 */
using System;

namespace AlsaVik
{
    public class xInputHangeul
    {
        #region Unicode에 따른 문자열 정의

        /// <summary>
        /// The index in this string is the initial number in the syllable formula. ㄸ, ㅃ and ㅉ
        /// appear here but not in c_lasts, so they can never become a final.
        /// </summary>
        private const string c_firsts = "ㄱㄲㄴㄷㄸㄹㅁㅂㅃㅅㅆㅇㅈㅉㅊㅋㅌㅍㅎ"; // 19개
        /// <summary>
        /// The index is the vowel number; compound vowels sit at the indices MixMiddle returns,
        /// e.g. ㅘ at 9.
        /// </summary>
        private const string c_middles = "ㅏㅐㅑㅒㅓㅔㅕㅖㅗㅘㅙㅚㅛㅜㅝㅞㅟㅠㅡㅢㅣ"; // 21개
        /// <summary>
        /// Index 0 is a space meaning no final, so a typed space is found here and a split syllable
        /// with no final ends in a space. Compound finals sit at the indices MixLast returns.
        /// </summary>
        private const string c_lasts = " ㄱㄲㄳㄴㄵㄶㄷㄹㄺㄻㄼㄽㄾㄿㅀㅁㅂㅄㅅㅆㅇㅈㅊㅋㅌㅍㅎ"; // 28개

        /// <summary>
        /// 0xAC00 is the code of 가, the first precomposed syllable. DivHangeul passes anything
        /// outside c_unicode_base..c_unicode_last through unchanged.
        /// </summary>
        private const int c_unicode_base = 0xAC00;
        private const int c_unicode_last = 0xD7A3;

        #endregion

        #region member 변수들

        // 입력된 문자열.
        private string m_input_stream;

        // 입력된 문자열 뒤에 붙는 문자열.
        private string m_input_postfix;

        // 음소 단위의 문자열.
        private string m_input_keycode;

        // 입력 위치(커서).
        private int m_input_stream_pos;

        // 이전 입력 위치(커서).
        private int m_input_stream_pos_prev;

        // 입력 개수.
        private int m_input_stream_len;

        #endregion

        #region property

        /// <summary>
        /// Where the syllable being composed starts; MixHangeul moves it forward as syllables
        /// complete.
        /// </summary>
        public int Cursor { get { return m_input_stream_pos; } }

        public string KeyCode { get { return m_input_keycode; } }

        public string InputStream { get { return m_input_stream; } }

        #endregion

        public xInputHangeul()
        {
            Reset();
        }

        /// <summary>
        /// The constructor calls this, so every string starts empty rather than null, which the
        /// Substring and += calls below rely on.
        /// </summary>
        public void Reset()
        {
            m_input_stream = "";
            m_input_keycode = "";
            m_input_postfix = "";
            m_input_stream_pos = 0;
            m_input_stream_pos_prev = 0;
            m_input_stream_len = 0;
        }

        // Text 입력.
        public void Input(char keycode)
        {
            m_input_stream_pos_prev = (((m_input_stream_pos - 1) > 0) ? (m_input_stream_pos - 1) : 0);

            m_input_keycode += keycode;
            // The prefix Substring is evaluated before MixHangeul runs, so it uses the cursor from
            // before this keystroke even though MixHangeul may advance it. Trace: ㅎ ㅏ ㄴ shows 한 at
            // cursor 0. A following ㄱ cannot join ㄴ, so MixHangeul commits 한, moves the cursor to
            // 1, leaves keycode ㄱ and returns 한ㄱ. Then ㅏ makes keycode ㄱㅏ, and the stream becomes
            // 한 plus 가.
            m_input_stream = m_input_stream.Substring(0, m_input_stream_pos) + MixHangeul(m_input_keycode) + m_input_postfix;

        }

        // Backspace 입력.
        public void Input_Backspace()
        {
            // Backspace first drops the last jamo of the open syllable, so keycode ㅎㅏㄴ becomes ㅎㅏ
            // and 한 shows as 하. Only when nothing is open does it step the cursor back, clamped at
            // 0, and the rebuild then leaves out the character that stood there.
            if (m_input_keycode.Length > 0)
            {
                m_input_keycode = m_input_keycode.Substring(0, m_input_keycode.Length - 1);
            }
            else
            {
                m_input_stream_pos--;

                if (m_input_stream_pos < 0)
                {
                    m_input_stream_pos = 0;
                }
            }

            m_input_stream = m_input_stream.Substring(0, m_input_stream_pos) + MixHangeul(m_input_keycode) + m_input_postfix;
        }

        // Delete 입력.
        public void Input_Delete()
        {
            // With an open syllable, Delete first commits it by moving the cursor past it, which
            // also reloads the postfix from the text after it. The first postfix character is then
            // dropped; at the end of the text the postfix is empty and nothing changes.
            if (m_input_keycode.Length > 0)
            {
                MovePosition(m_input_stream_pos + 1);
            }

            if (m_input_postfix.Length > 0)
            {
                m_input_postfix = m_input_postfix.Substring(1);
                m_input_stream = m_input_stream.Substring(0, m_input_stream_pos) + MixHangeul(m_input_keycode) + m_input_postfix;
            }
        }

        // End 입력.
        public void Input_End()
        {
            // Commits the open syllable as it already stands in m_input_stream and puts the cursor
            // after the last character, so the next Input appends at the end.
            m_input_keycode = "";
            m_input_stream_pos = m_input_stream.Length;
            m_input_postfix = "";
        }

        // 입력 위치 변경.
        public void MovePosition(int pos, int len = 0)
        {
            // A pos outside 0..length leaves the cursor and keycode as they are, yet the postfix
            // below is still recomputed from the current cursor.
            if (0 <= pos && pos <= m_input_stream.Length)
            {
                m_input_stream_pos = pos;
                m_input_stream_pos_prev = (((pos - 1) > 0) ? (pos - 1) : 0);
                // Emptying the keycode commits the open syllable; its characters stay in
                // m_input_stream.
                m_input_keycode = "";
            }

            if ((pos + len) >= 0 && (pos + len) <= m_input_stream.Length)
            {
                m_input_stream_len = len;
            }

            // Everything from the cursor on becomes the postfix that Input and Input_Backspace
            // append after the composed text.
            m_input_postfix = m_input_stream.Substring(m_input_stream_pos);
        }

        // 한글을 분해한다.
        public string DivHangeul(char hangeul)
        {
            // Splits a syllable into four characters: initial, vowel, final and the second half of
            // a compound final, using the space at c_lasts index 0 for any missing part. Example:
            // 닭 is 0xAC00 + 1773. 1773 / 588 = 3 (ㄷ), and the remainder 9 gives vowel 9 / 28 = 0
            // (ㅏ) and final 9 (ㄺ), which the switch splits into ㄹ and ㄱ, returning ㄷㅏㄹㄱ.
            int iCode = hangeul;

            if (iCode < c_unicode_base || c_unicode_last < iCode)
            {
                return hangeul.ToString();
            }

            iCode -= c_unicode_base;

            // 588 = 21 vowels × 28 finals, the number of syllables for each initial.
            int iFirst = (iCode / (21 * 28));
            iCode %= (21 * 28);
            int iMiddle = (iCode / 28);
            iCode %= 28;
            int iLast = iCode;

            int iLast2 = 0;

            // Each compound final is replaced by its first consonant, and iLast2 takes the
            // c_lasts index of its second; this is the reverse of MixLast.
            switch (iLast)
            {
                case 3: iLast = 1; iLast2 = 19; break; // ㄳ -> ㄱ + ㅅ
                case 5: iLast = 4; iLast2 = 22; break; // ㄵ -> ㄴ + ㅈ
                case 6: iLast = 4; iLast2 = 27; break; // ㄶ -> ㄴ + ㅎ
                case 9: iLast = 8; iLast2 = 1; break; // ㄺ -> ㄹ + ㄱ
                case 10: iLast = 8; iLast2 = 16; break; // ㄻ -> ㄹ + ㅁ
                case 11: iLast = 8; iLast2 = 17; break; // ㄼ -> ㄹ + ㅂ
                case 12: iLast = 8; iLast2 = 19; break; // ㄽ -> ㄹ + ㅅ
                case 13: iLast = 8; iLast2 = 25; break; // ㄾ -> ㄹ + ㅌ
                case 14: iLast = 8; iLast2 = 26; break; // ㄿ -> ㄹ + ㅍ
                case 15: iLast = 8; iLast2 = 27; break; // ㅀ -> ㄹ + ㅎ
                case 18: iLast = 17; iLast2 = 19; break; // ㅄ -> ㅂ + ㅅ
            }

            return c_firsts.Substring(iFirst, 1)
                + c_middles.Substring(iMiddle, 1)
                + c_lasts.Substring(iLast, 1)
                + c_lasts.Substring(iLast2, 1);
        }

        // 한글을 합성한다.
        public string MixHangeul(string div_text)
        {
            // Builds at most one syllable or single character from the front of div_text. Whatever
            // is left is stored back into m_input_keycode and composed by a recursive call, so the
            // result may hold several characters. Where it judges a piece complete, it increments
            // m_input_stream_pos, which Input relies on when taking the next prefix.
            int iFirst = 0;
            int iMiddle = 0;
            int iLast = 0;

            int text_pos = 0;
            int text_len = div_text.Length;

            string mixed_text = "";

            if (text_len == 0)
            {
                return mixed_text;
            }

            if (text_len > text_pos)
            {
                // The main path starts with an initial consonant. The other branches handle a
                // leading vowel, a consonant that exists only as a final, a space, or a non-Korean
                // character.
                iFirst = c_firsts.IndexOf(div_text[text_pos]);

                if (iFirst == -1)
                {
                    iMiddle = c_middles.IndexOf(div_text[text_pos]);

                    if (iMiddle == -1)
                    {
                        // The text_pos++ moves past this character, so any leftover starts at the
                        // second character.
                        iLast = c_lasts.IndexOf(div_text[text_pos++]);

                        // A character found in none of the three tables, such as a Latin letter,
                        // is emitted as it is and the cursor moves past it. If it was the whole
                        // keycode, the keycode is emptied so the next keystroke does not compose
                        // it again.
                        if (iLast == -1)
                        {
                            mixed_text = div_text[0].ToString();
                            m_input_stream_pos++;

                            if (m_input_keycode.Length == 1)
                            {
                                m_input_keycode = "";
                            }
                        }
                        else
                        {
                            // A following final-only character is merged only when MixLast has a
                            // rule for the pair. If MixLast returns the first index unchanged,
                            // only the first character is emitted and the second goes to the
                            // recursion.
                            if (text_len > text_pos)
                            {
                                int iLast2 = c_lasts.IndexOf(div_text[text_pos]);

                                if (iLast2 == -1)
                                {
                                    mixed_text = div_text[0].ToString();
                                    m_input_stream_pos++;

                                    if (m_input_keycode.Length == 1)
                                    {
                                        m_input_keycode = "";
                                    }
                                }
                                else
                                {
                                    int iLast3 = MixLast(iLast, iLast2);

                                    if (iLast3 == iLast)
                                    {
                                        mixed_text = div_text[0].ToString();
                                        m_input_stream_pos++;

                                        if (m_input_keycode.Length == 1)
                                        {
                                            m_input_keycode = "";
                                        }
                                    }
                                    else
                                    {
                                        mixed_text = c_lasts[iLast3].ToString();
                                        m_input_stream_pos++;

                                        if (m_input_keycode.Length == 1)
                                        {
                                            m_input_keycode = "";
                                        }

                                        text_pos++;
                                    }
                                }
                            }
                            else
                            {
                                mixed_text = div_text[0].ToString();
                                m_input_stream_pos++;

                                if (m_input_keycode.Length == 1)
                                {
                                    m_input_keycode = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        // A leading vowel has no initial to attach to, so it is emitted alone and
                        // the cursor moves past it.
                        mixed_text = div_text[0].ToString();
                        m_input_stream_pos++;

                        if (m_input_keycode.Length == 1)
                        {
                            m_input_keycode = "";
                        }

                        text_pos = 1;
                    }
                }
                else
                {
                    text_pos = 1;

                    if (text_len > text_pos)
                    {
                        int iMiddle2 = c_middles.IndexOf(div_text[text_pos]);

                        iMiddle = iMiddle2;

                        // With two consonants in a row, the first is emitted alone and the cursor
                        // moves past it; the second restarts composition in the recursive call.
                        if (iMiddle2 == -1)
                        {
                            mixed_text = div_text[0].ToString();
                            m_input_stream_pos++;
                        }
                        else
                        {
                            // Initial plus vowel; the third character decides between a compound
                            // vowel, a final, or the end of this syllable.
                            text_pos = 2;

                            if (text_len > text_pos)
                            {
                                int iMiddle3 = c_middles.IndexOf(div_text[text_pos]);

                                if (iMiddle3 == -1)
                                {
                                    int iLast2 = c_lasts.IndexOf(div_text[text_pos], 1);

                                    // The third character is neither a vowel nor a possible final
                                    // (ㄸ, ㅃ, ㅉ, a space or a non-Korean character; the search
                                    // starts past the space at index 0). The syllable is
                                    // completed with no final (iLast stays 0), and the rest is
                                    // composed again.
                                    if (iLast2 == -1)
                                    {
                                        m_input_stream_pos++;
                                    }
                                    else
                                    {
                                        text_pos = 3;

                                        if (text_len > text_pos)
                                        {
                                            int iLast3 = c_lasts.IndexOf(div_text[text_pos]);

                                            if (iLast3 == -1)
                                            {
                                                int iMiddle4 = c_middles.IndexOf(div_text[text_pos]);

                                                if (iMiddle4 == -1)
                                                {
                                                    // The fourth character is a consonant that the
                                                    // finals table lacks, so the final stays, the
                                                    // syllable is complete and the cursor moves past
                                                    // it, and that character goes to the recursion.
                                                    iLast = iLast2;
                                                    m_input_stream_pos++;
                                                }
                                                else
                                                {
                                                    // A vowel after the final takes the final as its own
                                                    // initial. For ㄱㅏㄴㅏ the cursor advances and text_pos
                                                    // returns to 2, so this call builds 가 and the
                                                    // recursion turns ㄴㅏ into 나.
                                                    m_input_stream_pos++;

                                                    text_pos = 2;
                                                }
                                            }
                                            else
                                            {
                                                // For two finals in a row, MixLast either forms a
                                                // compound, e.g. ㄹ (8) and ㄱ (1) into ㄺ (9), or
                                                // returns the first index. In the second case the
                                                // syllable completes with the single final, and the
                                                // second consonant starts the next piece.
                                                iLast = MixLast(iLast2, iLast3);

                                                if (iLast != iLast2)
                                                {
                                                    text_pos = 4;

                                                    if (text_len > text_pos)
                                                    {
                                                        int iMiddle5 = c_middles.IndexOf(div_text[text_pos]);

                                                        // A vowel after a compound final takes its second
                                                        // consonant. For ㄷㅏㄹㄱㅏ, iLast goes back to ㄹ and
                                                        // text_pos to 3, giving 달 plus 가 from the recursion;
                                                        // any other fifth character completes 닭.
                                                        if (iMiddle5 != -1)
                                                        {
                                                            iLast = iLast2;
                                                            text_pos = 3;

                                                            m_input_stream_pos++;
                                                        }
                                                        else
                                                        {
                                                            m_input_stream_pos++;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    m_input_stream_pos++;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Only initial, vowel and one final so far, so the
                                            // syllable stays open: ㅎㅏㄴ shows 한, and the next key
                                            // may still move ㄴ.
                                            iLast = iLast2;
                                        }
                                    }
                                }
                                else
                                {
                                    // MixMiddle may combine two vowels, e.g. ㅗ (8) and ㅏ (0) into
                                    // ㅘ (9). If it does not, the syllable completes with the first
                                    // vowel, and the second vowel is left alone for the recursion.
                                    iMiddle = MixMiddle(iMiddle2, iMiddle3);

                                    if (iMiddle == iMiddle2)
                                    {
                                        m_input_stream_pos++;
                                    }
                                    else
                                    {
                                        // A compound vowel was formed, so the final checks below
                                        // repeat the ones above with every position one further
                                        // along.
                                        text_pos = 3;

                                        if (text_len > text_pos)
                                        {
                                            int iLast2 = c_lasts.IndexOf(div_text[text_pos], 1);

                                            if (iLast2 == -1)
                                            {
                                                m_input_stream_pos++;
                                            }
                                            else
                                            {
                                                text_pos = 4;

                                                if (text_len > text_pos)
                                                {
                                                    int iLast3 = c_lasts.IndexOf(div_text[text_pos]);

                                                    if (iLast3 == -1)
                                                    {
                                                        int iMiddle4 = c_middles.IndexOf(div_text[text_pos]);

                                                        if (iMiddle4 == -1)
                                                        {
                                                            iLast = iLast2;
                                                            m_input_stream_pos++;
                                                        }
                                                        else
                                                        {
                                                            m_input_stream_pos++;

                                                            text_pos = 3;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        iLast = MixLast(iLast2, iLast3);

                                                        if (iLast != iLast2)
                                                        {
                                                            text_pos = 5;

                                                            if (text_len > text_pos)
                                                            {
                                                                int iMiddle5 = c_middles.IndexOf(div_text[text_pos]);

                                                                if (iMiddle5 != -1)
                                                                {
                                                                    iLast = iLast2;
                                                                    text_pos = 4;

                                                                    m_input_stream_pos++;
                                                                }
                                                                else
                                                                {
                                                                    m_input_stream_pos++;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            m_input_stream_pos++;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    iLast = iLast2;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // 강제 초성 종료.
                                iLast = 0;
                            }
                        }
                    }
                    else
                    {
                        // A lone initial is shown as the jamo itself without moving the cursor,
                        // because a vowel may still follow.
                        mixed_text = div_text[0].ToString();
                    }
                }
            }

            // 만약 초-중-종성의 결과가 없다면 문자열 텍스트를 저장.
            if (mixed_text.Length == 0)
            {
                // 초성-중성-종성을 통한 한글 결과를 문자열로 저장.
                mixed_text = ((char)(c_unicode_base + ((iFirst * 21 + iMiddle) * 28 + iLast))).ToString();
            }

            // 만약 분석하지 못한 텍스트 문자열이 남았다면 합친 후 리턴.
            if (text_len > text_pos)
            {
                // The unused tail replaces the keycode before the recursive call, so jamo already
                // folded into mixed_text are not composed again on the next keystroke.
                m_input_keycode = div_text.Substring(text_pos, text_len - text_pos);
                mixed_text = mixed_text + MixHangeul(m_input_keycode);
            }

            return mixed_text;
        }

        // 중성 문자를 합성한다.
        private int MixMiddle(int middle1, int middle2)
        {
            // Returns the compound-vowel index for a known pair; otherwise it returns middle1
            // unchanged, which callers read as no combination.
            int mixed_code = middle1;

            switch (middle1)
            {
                case 8: // ㅗ
                    {
                        switch (middle2)
                        {
                            case 0: mixed_code = 9; break; // ㅘ
                            case 1: mixed_code = 10; break; // ㅙ
                            case 20: mixed_code = 11; break; // ㅚ
                        }
                    }
                    break;
                case 13: // ㅜ
                    {
                        switch (middle2)
                        {
                            case 4: mixed_code = 14; break; // ㅝ
                            case 5: mixed_code = 15; break; // ㅞ
                            case 20: mixed_code = 16; break; // ㅟ
                        }
                    }
                    break;
                case 18: // ㅡ
                    {
                        switch (middle2)
                        {
                            case 20: mixed_code = 19; break; // ㅢ
                        }
                    }
                    break;
            }

            return mixed_code;
        }

        // 종성 문자를 합성한다.
        private int MixLast(int last1, int last2)
        {
            // Returns a compound c_lasts index for ㄱ+ㅅ, ㄴ+ㅈ or ㅎ, ㄹ+ㄱ, ㅁ, ㅂ, ㅅ, ㅌ, ㅍ or ㅎ, and
            // ㅂ+ㅅ. Otherwise it returns last1, which callers treat as no merge.
            int mixed_code = last1;

            switch (last1)
            {
                case 1: // ㄱ
                    {
                        switch (last2)
                        {
                            case 19: mixed_code = 3; break; // ㄳ
                        }
                    }
                    break;
                case 4: // ㄴ
                    {
                        switch (last2)
                        {
                            case 22: mixed_code = 5; break; // ㄵ
                            case 27: mixed_code = 6; break; // ㄶ
                        }
                    }
                    break;
                case 8: // ㄹ
                    {
                        switch (last2)
                        {
                            case 1: mixed_code = 9; break; // ㄺ
                            case 16: mixed_code = 10; break; // ㄻ
                            case 17: mixed_code = 11; break; // ㄼ
                            case 19: mixed_code = 12; break; // ㄽ
                            case 25: mixed_code = 13; break; // ㄾ
                            case 26: mixed_code = 14; break; // ㄿ
                            case 27: mixed_code = 15; break; // ㅀ
                        }
                    }
                    break;
                case 17: // ㅂ
                    {
                        switch (last2)
                        {
                            case 19: mixed_code = 18; break; // ㅄ
                        }
                    }
                    break;
            }

            return mixed_code;
        }
    }
}
