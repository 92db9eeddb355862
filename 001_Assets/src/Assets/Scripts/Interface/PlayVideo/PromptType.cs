/// <summary>
/// The forms of the prompt (panel 32): one button or two.
/// </summary>
public enum PromptType {
    OneBtnType,
    TwoBtnType,
}
