/// <summary>
/// 메인 화면 인트로 그리기 애니메이션 (Easy/NormalDrawAnimation)
/// </summary>
public interface IDrawAnimation
{
    void StartAnimation();
    void EndAnimation();
}
