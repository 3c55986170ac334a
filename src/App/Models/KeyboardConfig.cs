/*
 * Holds twelve free-text strings in two parallel groups of six, one per input kind.
 * KeyboardTestViewModel copies them to and from its bound properties, and
 * KeyboardConfigurationService stores them.
 */
namespace Plugin.App.Models
{
    public class KeyboardConfig
    {
        public string IikoInput { get; set; }
        public string IikoInputPassword { get; set; }
        public string IikoInputLimited { get; set; }
        public string IikoInputPincode { get; set; }
        public string IikoInputDate { get; set; }
        public string IikoInputPhoneNumber { get; set; }
        
        public string Input { get; set; }
        public string Password { get; set; }
        public string Limited { get; set; }
        public string Pincode { get; set; }
        public string Date { get; set; }
        public string PhoneNumber { get; set; }
    }
}
