namespace TorriVo.Droid
{
    /// <summary>
    /// The resource ids an Android build generates from Resources/, written by hand here. The
    /// fragment container, the row texts and the settings row layouts keep the numbers the app's
    /// build gave them. Where the files name one layout under several names, the names share one
    /// value, and the layout file carries the first of them.
    /// </summary>
    public partial class Resource
    {
        public static partial class Dimension
        {
            public const int _subheader_text_size = 0x7f060001;
            public const int _textview_padding = 0x7f060002;
        }

        public static partial class Drawable
        {
            public const int background_image = 0x7f070001;
            public const int block = 0x7f070002;
            public const int square = 0x7f070003;
            public const int star_half_learned = 0x7f070004;
            public const int star_learned = 0x7f070005;
            public const int star_unlearned = 0x7f070006;
            public const int triangle = 0x7f070007;
        }

        public static partial class Id
        {
            public const int action_search = 0x7f080001;
            public const int answer = 0x7f080002;
            public const int answerInput = 0x7f080003;
            public const int background = 0x7f080004;
            public const int bottom_navigation = 0x7f080005;
            public const int button = 0x7f080006;
            public const int buyButton = 0x7f080007;
            public const int caption = 0x7f080008;
            public const int card = 0x7f080009;
            public const int chevron = 0x7f08000a;
            public const int closeButton = 0x7f08000b;
            public const int conjugation = 0x7f08000c;
            public const int correctButton = 0x7f08000d;
            public const int description = 0x7f08000e;
            public const int features = 0x7f08000f;
            public const int hintButton = 0x7f080010;
            public const int historyButton = 0x7f080011;
            public const int img_1 = 0x7f080012;
            public const int img_2 = 0x7f080013;
            public const int img_3 = 0x7f080014;
            public const int img_4 = 0x7f080015;
            public const int incorrectButton = 0x7f080016;
            public const int input = 0x7f080017;
            public const int llOuter = 0x7f080018;
            public const int moodName = 0x7f080019;
            public const int practice = 0x7f08001a;
            public const int price = 0x7f08001b;
            public const int priceHint = 0x7f08001c;
            public const int pro = 0x7f08001d;
            public const int proBadge = 0x7f08001e;
            public const int profileButton = 0x7f08001f;
            public const int progressBar = 0x7f080020;
            public const int progressName = 0x7f080021;
            public const int progressText = 0x7f080022;
            public const int pronoun = 0x7f080023;
            public const int pronounceButton = 0x7f080024;
            public const int rateHint = 0x7f080025;
            public const int recyclerView = 0x7f080026;
            public const int restoreButton = 0x7f080027;
            public const int rhymeLines = 0x7f080028;
            public const int rhymes = 0x7f080029;
            public const int scopeAll = 0x7f08002a;
            public const int scopeDisabled = 0x7f08002b;
            public const int scopeEnabled = 0x7f08002c;
            public const int scopeGroup = 0x7f08002d;
            public const int settings = 0x7f08002e;
            public const int showNextButton = 0x7f08002f;
            public const int sortAlphabetical = 0x7f080030;
            public const int sortGroup = 0x7f080031;
            public const int sortRank = 0x7f080032;
            public const int spanish = 0x7f080033;
            public const int star1 = 0x7f080034;
            public const int star2 = 0x7f080035;
            public const int star3 = 0x7f080036;
            public const int star4 = 0x7f080037;
            public const int tabs = 0x7f080038;
            public const int tapHint = 0x7f080039;
            public const int tenseName = 0x7f08003a;
            public const int titleLabel = 0x7f08003b;
            public const int translation = 0x7f08003c;
            public const int value = 0x7f08003d;
            public const int verbName = 0x7f08003e;
            public const int verbs = 0x7f08003f;
            public const int verbTranslation = 0x7f080040;
            // The radio button and switch of the settings rows.
            public const int radioButton = 0x7f0801ae;
            public const int switchView = 0x7f080221;
            // The fragment container every screen is presented into.
            public const int root_content = 0x7f08022a;
            // A row's label and a header or footer row's title.
            public const int text = 0x7f08023b;
            public const int title = 0x7f08024c;
        }

        public static partial class Layout
        {
            public const int fragment_onboarding = 0x7f0b0001;
            public const int holder_focus_action = 0x7f0b0002;
            public const int holder_history_header = 0x7f0b0003;
            public const int holder_record_history = 0x7f0b0004;
            public const int rating_item = 0x7f0b0005;
            public const int ratingview = 0x7f0b0006;
            public const int RootView_ = 0x7f0b0007;
            public const int row_pro = 0x7f0b0008;
            public const int row_verb = 0x7f0b0009;
            public const int Table = 0x7f0b000a;
            public const int VerbsView = Table;
            public const int TranslationItem = 0x7f0b000b;
            public const int VerbItemLayout = 0x7f0b000c;
            public const int view_practice = 0x7f0b000d;
            public const int view_pro = 0x7f0b000e;
            public const int view_rhymes = 0x7f0b000f;
            public const int view_verb_profile = 0x7f0b0010;
            // The table rows of ConfigurationRecyclerViewAdapter.
            public const int row_empty_placeholder = 0x7f0b0034;
            public const int EmptyItem = row_empty_placeholder;
            public const int holder_section_footer = 0x7f0b0035;
            public const int row_verb_section_footer = holder_section_footer;
            public const int FooterItem = holder_section_footer;
            public const int holder_section_header = 0x7f0b0036;
            public const int row_verb_section_header = holder_section_header;
            public const int HeaderItem = holder_section_header;
            public const int holder_setting_action = 0x7f0b0037;
            public const int holder_setting_input = 0x7f0b0039;
            public const int holder_setting_pro = 0x7f0b003a;
            public const int holder_setting_radio = 0x7f0b003b;
            public const int SwitchCell = 0x7f0b003c;
            public const int holder_setting_time = 0x7f0b003d;
        }

        public static partial class Menu
        {
            public const int bottom_navigation_menu = 0x7f0d0001;
            public const int main = 0x7f0d0002;
            public const int verb_list = 0x7f0d0003;
        }
    }
}
